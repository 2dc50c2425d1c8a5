/*
 * Setup element that finds the spawn point tool with the configured ID and sets its locked state,
 * skipping the update when no such tool exists.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSSpawnPointLocked : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private int spawnPointID;
        [SerializeField]
        private bool lockedState;

        [ContextMenu("Apply")]
        public void Apply()
        {
            var spawnPoint = Game.KitchenServices.Tools.FindTool<SpawnPoint>(this.spawnPointID);
            if(spawnPoint!=null)
            {
                spawnPoint.IsLocked = this.lockedState;
            }
        }
    }
}
