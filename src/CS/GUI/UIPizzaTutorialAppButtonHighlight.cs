/*
 * Turns on a tutorial highlight for a phone app button when any current app-button request names
 * the app this button belongs to; with no controller, the highlight is turned off.
 */
using Baking.GUI.PhoneUI;
using UnityEngine;
using LanleTix;

namespace CS.GUI
{
    public class UIPizzaTutorialAppButtonHighlight : UITutorialHighlightBase
    {
        [SerializeField]
        private MobileAppButton targetMobileAppButton;

        protected override void TryHighlight()
        {
            if (TemporalSingleton<UITutorialHighlightController>.Me == null)
            {
                SetHighlightObjectState(false);
                return;
            }

            foreach (UIPizzaTutorialMobileAppButtonHighlightData request in TemporalSingleton<UITutorialHighlightController>.Me.GetAllHighlightRequests<UIPizzaTutorialMobileAppButtonHighlightData>())
            {
                // With no match, the state is left as it is; the base class switches it off before
                // each re-check that follows a change.
                if (targetMobileAppButton.ParentApp.AppData == request.TargetAppData)
                {
                    SetHighlightObjectState(true);
                    return;
                }
            }
        }
    }
}
