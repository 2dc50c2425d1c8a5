/*
 * Outlines the switch of each heater spawn point whose tutorial ID is listed. An outline changes
 * only when the object spawned at that point is a listed container holding the configured fluids
 * and products.
 */
using System.Collections.Generic;
using System.Linq;
using CS.CookingSchool;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterHighlightHeaterSpawnpointSwitch : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool onOff;
        [SerializeField]
        private bool atFinale;
        public bool AtFinale => atFinale;

        [SerializeField]
        private int[] heatersID;

        [SerializeField]
        private int[] containersID;

        [SerializeField] private CSShelterExtensions.ProductWithQuantity[] productsQuantities;
        [SerializeField] private CSShelterExtensions.ProductWithQuantity[] fluidQuantities;

        /// <summary>
        /// This holds a deferred LINQ query rather than a list. It is rebuilt on every Apply and
        /// re-evaluated each time it is enumerated.
        /// </summary>
        private IEnumerable<HeaterSpawnPoint> spawnpointsToCheck;

        public void Apply()
        {
            spawnpointsToCheck = FindObjectsOfType<HeaterSpawnPoint>()
                .Where(spawnpointData => heatersID.Contains(spawnpointData.UniqueTutorialId));
            foreach (var spawnpoint in spawnpointsToCheck)
            {
                // The as cast gives null when the spawned object is not a Container.
                // IsValidContainer then returns false, and that switch's outline is left
                // unchanged.
                if (IsValidContainer(spawnpoint.spawn as Container))
                    spawnpoint.sw.ShowTutorialOutline(onOff);
            }
        }

        private bool IsValidContainer(Container c)
        {
            if (c == null) return false;
                return containersID.Contains(c.id) && c.ContainerHasFluidsAndProducts(fluidQuantities, productsQuantities);
        }
    }
}
