/*
 * Setup-or-finale element that sets the next and confirm button locks on the reward selection
 * window held in the kitchen object container.
 */
using Pizza;
using Pizza.GUI;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSRewardSelectionWindowLocks : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool atFinale;
        [SerializeField]
        private bool nextButtonLocked;
        [SerializeField]
        private bool confirmButtonLocked;
        
        public bool AtFinale => atFinale;
        
        [ContextMenu("Apply")]
        public void Apply()
        {
            var rewardSelectionWindow = Game.KitchenServices?.ObjectContainer?.GetObject<RewardSelectionWindow>();
            // The null-conditional lookups mean a missing service, container or window skips both
            // lock updates.
            if (rewardSelectionWindow != null)
            {
                rewardSelectionWindow.SetConfirmButtonLockedState(confirmButtonLocked);
                rewardSelectionWindow.SetNextButtonLockedState(nextButtonLocked);
            }
        }
    }
}
