/*
 * Shows the tooltip only when cash is below 1000 times SkillSystem's ResetCount; with a count of
 * 2, cash of 1999 shows it and 2000 does not.
 */
using UnityEngine.EventSystems;
using WI;

namespace CS.GUI
{
    public class SkillsResetConfirmTooltipTrigger : TooltipTrigger
    {
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (PlayerStats.Me.Cash >= 1000 * LanleTix.TemporalSingleton<SkillSystem>.Me.ResetCount)
                return;

            base.OnPointerEnter(eventData);
        }
    }
}
