/*
 * Turns on a tutorial highlight for a reward perk entry when any current perk request's ID equals
 * this perk's ID; with no controller, the highlight is turned off.
 */
using UnityEngine;
using Pizza;
using Pizza.GUI;
using LanleTix;

namespace CS.GUI
{
    public class UIPizzaTutorialPerkRewardHighlight : UITutorialHighlightBase
    {
        [SerializeField]
        private RewardSelectionPerk rewardSelectionPerk;

        protected override void TryHighlight()
        {
            if (TemporalSingleton<UITutorialHighlightController>.Me == null)
            {
                SetHighlightObjectState(false);
                return;
            }

            foreach (UIPizzaTutorialPerkRewardHighlightData request in TemporalSingleton<UITutorialHighlightController>.Me.GetAllHighlightRequests<UIPizzaTutorialPerkRewardHighlightData>())
            {
                // Without a match nothing changes here; the base class resets the state before it
                // re-checks.
                if (rewardSelectionPerk.Id == request.TargetPerkID)
                {
                    SetHighlightObjectState(true);
                    return;
                }
            }
        }
    }
}
