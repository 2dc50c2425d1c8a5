/*
 * Tutorial quest condition that passes once a skewer in a tagged spawn point carries every
 * required product. Apply gathers the spawn points whose UniqueTutorialId matches
 * uniqueTutorialID, and Check scans only that cached list, so Check returns false until Apply has
 * run.
 */
using System.Collections.Generic;
using System.Linq;
using CS;
using CS.Quests;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterConditionSkewerWithProductsInSpawnpoint : CSQuestCondition
    {
        [SerializeField] private int[] productsIDs;
        [SerializeField] private int uniqueTutorialID;
        private List<SpawnPoint> validSpawnpoints = new List<SpawnPoint>();

        public override void Apply()
        {
            base.Apply();
            // The scene is searched once here, so spawn points created after Apply are not in the
            // list.
            validSpawnpoints = FindObjectsOfType<SpawnPoint>().Where(spawnpointData => spawnpointData.UniqueTutorialId == uniqueTutorialID).ToList();
        }
        public override bool Check() {
            return validSpawnpoints.Any(spawnPoint => IsValidSpawnPoint(spawnPoint));
        }
        
        private bool IsValidSpawnPoint(SpawnPoint spawnPoint)
        {
            if (spawnPoint == null)
            {
                return false;
            }
            if (spawnPoint.spawn is Skewer skewer)
            {
                bool hasProducts = true;
                foreach (int productID in productsIDs)
                {
                    // Each ID needs at least one attached product with that ID. An empty
                    // productsIDs array leaves hasProducts true for any skewer.
                    hasProducts &= skewer.AttachedProducts.Any(movable => movable.ID == productID);
                }
                return hasProducts;
            }
            return false;
        }
    }
}
