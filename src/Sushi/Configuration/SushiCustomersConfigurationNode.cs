/*
 * Unity ScriptableObject asset that stores customer tuning values edited in the Inspector and
 * exposes them through read-only getters. The private serialized fields are grouped under General,
 * Regular, Special and Environment headers. The environment values sit in a nested serializable
 * cell that is returned as one object. The getter names match the properties of
 * SushiCustomersConfiguration, which exposes the same values and adds random range helpers on top
 * of the min/max pairs.
 */
using System.Collections.Generic;
using Configuration;
using UnityEngine;

namespace Sushi.Configuration
{
    /// <summary>
    /// CreateAssetMenu adds an entry under Configuration/Sushi in the editor's Create menu, so
    /// instances of this node exist as asset files.
    /// </summary>
    [CreateAssetMenu(fileName = "SushiCustomersConfigurationNode", menuName = "Configuration/Sushi/Sushi Customers Configuration Node")]
    public class SushiCustomersConfigurationNode : ScriptableObjectConfigurationNode
    {
        [Header("General")]
        [SerializeField]
        private List<string> customerPrefabNames;
        [SerializeField]
        private List<SushiCustomerMaterialData> customerMaterialDataCollection;
        /// <summary>
        /// The field initializers, 20 for the watchdog and 3 for the pool size, apply only when a
        /// new asset is created or the component is reset. An existing asset keeps the values
        /// serialized in it.
        /// </summary>
        [Tooltip("used prevent agent from not deleting cuz of being blocked from reaching the destination.")]
        [SerializeField]
        private float watchdogTimer = 20f;
        [SerializeField]
        private float reactToOrderTime;
        [SerializeField]
        private int poolSizePerPrefab = 3;

        [Header("Regular Customers")]
        [SerializeField]
        private float regularCustomerMinSpeed;
        /// <summary>
        /// Each min/max pair is read by the random range helpers of SushiCustomersConfiguration.
        /// Nothing in this node checks that a min value does not exceed its max.
        /// </summary>
        public float RegularCustomerMinSpeed => regularCustomerMinSpeed;
        [SerializeField]
        private float regularCustomerMaxSpeed;
        public float RegularCustomerMaxSpeed => regularCustomerMaxSpeed;
        [SerializeField]
        private float regularCustomerMinSpawnInterval;
        public float RegularCustomerMinSpawnInterval => regularCustomerMinSpawnInterval;
        [SerializeField]
        private float regularCustomerMaxSpawnInterval;
        public float RegularCustomerMaxSpawnInterval => regularCustomerMaxSpawnInterval;
        [SerializeField]
        private float regularCustomerOrderCollectAttemptInterval;
        public float RegularCustomerOrderCollectAttemptInterval => regularCustomerOrderCollectAttemptInterval;
        [SerializeField]
        private float regularCustomerThinkingDelayMin;
        [SerializeField]
        private float regularCustomerThinkingDelayMax;

        [Header("Special Customers")]
        [SerializeField]
        private float specialCustomerMinSpeed;
        public float SpecialCustomerMinSpeed => specialCustomerMinSpeed;
        [SerializeField]
        private float specialCustomerMaxSpeed;
        public float SpecialCustomerMaxSpeed => specialCustomerMaxSpeed;

        [SerializeField]
        private float waitForOrderAcceptanceTimer;

        [Header("Environment Customers")]
        [SerializeField]
        private EnvironmentCustomerDataCell environmentCustomerData;

        /// <summary>
        /// Marked Serializable so Unity stores and edits it inline as a nested group inside this
        /// asset, rather than as a reference to a separate asset.
        /// </summary>
        [System.Serializable]
        public class EnvironmentCustomerDataCell
        {
            [SerializeField]
            private float customerMinSpeed;
            public float CustomerMinSpeed => customerMinSpeed;

            [SerializeField]
            private float customerMaxSpeed;
            public float CustomerMaxSpeed => customerMaxSpeed;

            [Tooltip("Is overriden when no point of interests chain is free")]
            [SerializeField]
            private float customerMinSpawnInterval;
            public float CustomerMinSpawnInterval => customerMinSpawnInterval;

            [Tooltip("Is overriden when no point of interests chain is free")]
            [SerializeField]
            private float customerMaxSpawnInterval;
            public float CustomerMaxSpawnInterval => customerMaxSpawnInterval;
        }

        #region Properties

        /// <summary>
        /// These getters hand out the serialized lists themselves, not copies, so any change made
        /// through a cast back to List alters the asset's data.
        /// </summary>
        public IReadOnlyList<SushiCustomerMaterialData> CustomerMaterialDataCollection => customerMaterialDataCollection;
        public IReadOnlyList<string> CustomerPrefabNames => customerPrefabNames;

        public float WatchdogTimer => watchdogTimer;
        public float RegularCustomerThinkingDelayMin => regularCustomerThinkingDelayMin;
        public float RegularCustomerThinkingDelayMax => regularCustomerThinkingDelayMax;
        public float ReactToOrderTime => reactToOrderTime;
        public int PoolSizePerPrefab => poolSizePerPrefab;
        public EnvironmentCustomerDataCell EnvironmentCustomerData => environmentCustomerData;

        #endregion
    }
}
