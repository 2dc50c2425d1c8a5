/*
 * Shows its tooltip on hover only when SkillSystem reports zero spent skill points; otherwise
 * hovering does nothing.
 */
using CS.GUI;
using UnityEngine.EventSystems;
using LanleTix;

namespace CS.GUI
{
    public class ResetSkillsToolTipTrigger : TooltipTrigger
    {
        public override void OnPointerEnter(PointerEventData eventData)
        {
            if (TemporalSingleton<SkillSystem>.Me.GetSpentSkillPoints() > 0)
                return;

            On();
        }
    }
}
