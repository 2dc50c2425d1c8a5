/*
 * A highlight that is on exactly while a standard request with the same id is listed, and off
 * otherwise; the check can also be run on demand.
 */
using UnityEngine;
using LanleTix;

namespace CS.GUI
{
    public class UITutorialStandardHighlight : UITutorialHighlightBase
    {
        [SerializeField]
        protected string id;

        /// <summary>
        /// Lets other code re-run the check outside of controller events.
        /// </summary>
        public void InvokeTryHighlight()
        {
            TryHighlight();
        }

        protected override void TryHighlight()
        {
            SetHighlightObjectState(HasHighlightDataForSelf());
        }

        /// <summary>
        /// String equality here is exact and case-sensitive; with no controller, the answer is
        /// false.
        /// </summary>
        protected bool HasHighlightDataForSelf()
        {
            if (TemporalSingleton<UITutorialHighlightController>.Me == null)
            {
                return false;
            }

            foreach (UITutorialStandardHighlightData request in TemporalSingleton<UITutorialHighlightController>.Me.GetAllHighlightRequests<UITutorialStandardHighlightData>())
            {
                if (request.ID == id)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
