/*
 * Holds customer tuning values as properties marked for attribute-driven initialization. Each
 * property matches a public getter of the same name on SushiCustomersConfigurationNode. The speed
 * and spawn interval bounds are private, so callers reach them only through the GetRandom methods.
 * Each of those methods calls UnityEngine.Random.Range afresh, so two calls usually return
 * different values. Other values, such as the watchdog timer, pool size and order collect
 * interval, are read directly as properties.
 */
using System.Collections.Generic;
using Configuration;
using AssetBundles;
using UnityEngine;

namespace Sushi.Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiCustomersConfigurationNode))]
    public class SushiCustomersConfiguration
    {
        public const float STOPPING_DISTANCE_EPSILON = 0.05f;
        public const float PASSING_POI_DISTANCE_EPSILON = 0.45f;
        public const float FINAL_DESTINATION_DISTANCE_EPSILON = 5;

        [PropertyInitialize]
        public float WatchdogTimer { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<string> CustomerPrefabNames { get; private set; }

        [PropertyInitialize]
        public IReadOnlyList<SushiCustomerMaterialData> CustomerMaterialDataCollection { get; private set; }

        [PropertyInitialize]
        private float RegularCustomerMinSpeed { get; set; }

        [PropertyInitialize]
        private float RegularCustomerMaxSpeed { get; set; }
        
        [PropertyInitialize]
        private float RegularCustomerMinSpawnInterval { get; set; }
        
        [PropertyInitialize]
        private float RegularCustomerMaxSpawnInterval { get; set; }

        /// <summary>
        /// Picks a new delay on each call. The float overload of UnityEngine.Random.Range includes
        /// both bounds, so min 1 and max 3 give any value from 1 to 3.
        /// </summary>
        public float GetRandomRegularCustomerThinkingDelay()
        {
            return Random.Range(RegularCustomerThinkingDelayMin, RegularCustomerThinkingDelayMax);
        }

        [PropertyInitialize]
        public float RegularCustomerOrderCollectAttemptInterval { get; private set; }
        
        [PropertyInitialize]
        private float SpecialCustomerMinSpeed { get; set; }
        
        [PropertyInitialize]
        private float SpecialCustomerMaxSpeed { get; set; }

        [PropertyInitialize]
        private float RegularCustomerThinkingDelayMin { get; set; }

        [PropertyInitialize]
        private float RegularCustomerThinkingDelayMax { get; set; }

        /// <summary>
        /// Unlike most properties here, this setter is public, so code holding the configuration
        /// can change the value after initialization. PoolSizePerPrefab and EnvironmentCustomerData
        /// below work the same way.
        /// </summary>
        [PropertyInitialize]
        public float ReactToOrderTime { get; set; }

        public float GetRandomSpecialCustomerMovementSpeed()
        {
            return Random.Range(SpecialCustomerMinSpeed, SpecialCustomerMaxSpeed);
        }

        public float GetRandomRegularCustomerSpawnInterval()
        {
            return Random.Range(RegularCustomerMinSpawnInterval, RegularCustomerMaxSpawnInterval);
        }

        public float GetRandomRegularCustomerMovementSpeed()
        {
            return Random.Range(RegularCustomerMinSpeed, RegularCustomerMaxSpeed);
        }

        [PropertyInitialize]
        public int PoolSizePerPrefab { get; set; }
        
        [PropertyInitialize]
        public SushiCustomersConfigurationNode.EnvironmentCustomerDataCell EnvironmentCustomerData { get; set; }

        /// <summary>
        /// Reads both bounds from the environment data cell, so it throws NullReferenceException if
        /// that property holds null.
        /// </summary>
        public float GetRandomEnvironmentCustomerSpawnInterval()
        {
            return UnityEngine.Random.Range(EnvironmentCustomerData.CustomerMinSpawnInterval, EnvironmentCustomerData.CustomerMaxSpawnInterval);
        }

        public float GetRandomEnvironmentCustomerMovementSpeed()
        {
            return Random.Range(SpecialCustomerMinSpeed, SpecialCustomerMaxSpeed);
        }

        /// <summary>
        /// Returns the same fixed localization key on every access and is not one of the
        /// initialized values.
        /// </summary>
        public string AcceptActionHintLocKey => "customer_accept_action";

        public string DeclineActionHintLocKey => "customer_decline_action";
    }
}
