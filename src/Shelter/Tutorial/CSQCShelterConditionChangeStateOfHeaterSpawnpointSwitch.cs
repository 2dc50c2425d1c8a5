/*
 * Finishes a tutorial step when one of the chosen heater spawn points has its switch in the wanted
 * state and holds a listed container with the required fluids and products. Apply gathers the
 * spawn points once, and Check scans them and raises the quest-finished event on the first match.
 */
using System.Collections.Generic;
using System.Linq;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionChangeStateOfHeaterSpawnpointSwitch : CSQuestCondition
    {
        [SerializeField] private bool onOff = false;
        [SerializeField] private int[] heatersID;
        [SerializeField] private int[] containersID = null;
        [SerializeField] private CSShelterExtensions.ProductWithQuantity[] productsQuantities = null;
        [SerializeField] private CSShelterExtensions.ProductWithQuantity[] fluidQuantities = null;

        private IEnumerable<HeaterSpawnPoint> spawnpointsToCheck = null;

        
        public override void Apply()
        {
            base.Apply();
            
            // The Where is deferred, so this filter over the array found here runs again on every
            // Check; heaters created after Apply are never seen.
            spawnpointsToCheck = FindObjectsOfType<HeaterSpawnPoint>().Where(spawnpointData => heatersID.Contains(spawnpointData.UniqueTutorialId));
        }

        public override bool Check()
        {
            var result = false;

            foreach (var spawnpointData in spawnpointsToCheck)
            {
                // With onOff set, any nonzero switch Mode passes; without it, only Mode 0 passes.
                // A spawn that is not a Container becomes null here and fails.
                if((onOff ? spawnpointData.sw.Mode != 0 : spawnpointData.sw.Mode == 0) && IsValidContainer(spawnpointData.spawn as Container))
                {
                    result = true;
                    break;
                }
            }
            

            if (result)
                InvokeOnAnyQuestFinished();

            return result;
        }

        bool IsValidContainer(Container c)
        {
            if (c == null)
                return false;

            return containersID.Contains(c.id) && c.ContainerHasFluidsAndProducts(fluidQuantities, productsQuantities);
        }
    }
}
