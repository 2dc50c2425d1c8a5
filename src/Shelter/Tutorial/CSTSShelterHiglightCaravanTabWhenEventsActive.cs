/*
 * Runs the base UI highlight only when the caravan trade events quest is active. It also runs when
 * no such quest component is assigned or found.
 */
using CS.CookingSchool;
using CS.GUI;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterHiglightCaravanTabWhenEventsActive : CSTSUIHighlightBase<UITutorialStandardHighlightData>
    {
        [SerializeField]
        private CSQCShelterCaravanTradeEvents tradeEvent;

        [ContextMenu("Apply")]
        public override void Apply()
        {
            if (tradeEvent == null)
            {
                // Falls back to a component on the same GameObject when none was assigned in the
                // inspector.
                tradeEvent = GetComponent<CSQCShelterCaravanTradeEvents>();
            }

            if (tradeEvent == null || tradeEvent.QuestActive)
            {
                base.Apply();
            }
        }
    }
}
