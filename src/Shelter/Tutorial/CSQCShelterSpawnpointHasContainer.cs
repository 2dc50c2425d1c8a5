/*
 * Tutorial quest condition that passes when any chosen spawn point holds a container meeting the
 * configured ID, fluid, product, taste and thermal requirements. Apply caches the scene's spawn
 * points, optionally narrowed by tutorial IDs. Check walks that cache and hands each container to
 * the virtual CheckContainer, which subclasses override to change the requirements. On the first
 * match, Check raises the quest-finished event before returning true.
 */
using System.Collections.Generic;
using System.Linq;
using CS;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterSpawnPointHasContainer : CSQuestCondition
    {
        [SerializeField] private float containerFluidQuantity;
        [SerializeField] protected int[] spawnpointUniqueTutorialIds;
        [SerializeField] private bool considerFluidQuantityInProductTastes;

        [SerializeField] private int[] containerIDs;

        [SerializeField] protected CSShelterExtensions.ProductWithQuantity[] productsQuantity;
        [SerializeField] protected CSShelterExtensions.ProductWithQuantity[] fluidsQuantity;

        [SerializeField] protected CSShelterExtensions.ProductWithThermal[] productThermals;
        [SerializeField] protected CSShelterExtensions.ProductWithTaste[] productTastes;
        
        protected List<SpawnPoint> spawnpointsToCheck = new List<SpawnPoint>();

        public override void Apply()
        {
            base.Apply();
            spawnpointsToCheck = FindObjectsOfType<SpawnPoint>().ToList();
            // A null ID array keeps every spawn point. An empty array filters all of them out, so
            // Check can never pass.
            if (spawnpointUniqueTutorialIds != null)
            {
                spawnpointsToCheck = spawnpointsToCheck.Where(spawnpointData => spawnpointUniqueTutorialIds.Contains(spawnpointData.UniqueTutorialId)).ToList();
            }
        }

        protected virtual bool CheckContainer(Container cont)
        {
            var parts = cont.Parts;
            // A null or empty containerIDs array accepts a container with any id.
            bool hasContainerCorrectId = containerIDs == null || containerIDs.Length == 0 || containerIDs.Contains(cont.id);
          
            bool checkFluidAndProducts = hasContainerCorrectId &&
                cont.ContainerHasFluidsAndProducts(
                    fluidsQuantity, productsQuantity, containerFluidQuantity, considerFluidQuantityInProductTastes);
            
            // The && chain skips the taste and thermal checks once an earlier stage fails.
            bool checkProductTastes = checkFluidAndProducts && CSShelterExtensions.CheckProductTastes(parts, productTastes);
            bool checkProductThermals = checkProductTastes && CSShelterExtensions.CheckProductThermals(parts, productThermals);;
            return checkProductThermals;
        }

        public override bool Check()
        {
            foreach(var spData in spawnpointsToCheck)
            {
                // Spawn points with nothing spawned, or holding something other than a Container,
                // are skipped.
                if (spData.spawn != null)
                {
                    if (spData.spawn is Container cont && CheckContainer(cont))
                    {
                        InvokeOnAnyQuestFinished();
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
