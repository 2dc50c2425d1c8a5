/*
 * Highlights the reward window's next button only after rewards on the current panel are chosen,
 * and only while a standard request for its id exists.
 */
using UnityEngine;
using Pizza.GUI;

namespace CS.GUI
{
    public class UIPizzaTutorialRewardsPanelNextButtonHighlight : UITutorialStandardHighlight
    {
        private bool HighlightShouldBeActive
        {
            get; set;
        }

        [SerializeField]
        private RewardSelectionWindow rewardSelectionWindow;

        /// <summary>
        /// While the flag is false this returns early, so turning the highlight off is left to the
        /// base class's reset when requests change. While the highlight is shown, the highlight
        /// event fires again every frame.
        /// </summary>
        protected virtual void Update()
        {
            if (HighlightShouldBeActive == false)
            {
                return;
            }

            if (rewardSelectionWindow != null && rewardSelectionWindow.CurrentPanel.RewardsSelected)
            {
                SetHighlightObjectState(HighlightShouldBeActive);
            }
            else
            {
                SetHighlightObjectState(false);
            }
        }

        protected override void TryHighlight()
        {
            HighlightShouldBeActive = HasHighlightDataForSelf();
        }
    }
}
