/*
 * Explains why day skipping is unavailable, but only during the Serve part of the day and only
 * when the panel's conditions are not all met. It picks the first matching reason in the order
 * critic, contest day, then time of day, and shows it.
 */
using CS.GUI.TV;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CS.GUI
{
    [Serializable]
    public class SkipDayTooltipTrigger : TooltipTrigger
    {
        [SerializeField] private string buttonDisabledTime;
        [SerializeField] private string buttonDisabledCritic;
        [SerializeField] private string buttonDisabledContest;
        [SerializeField] private TVUIDaySkipping daySkippingPanel;

        public override void OnPointerEnter(PointerEventData eventData)
        {
            // Outside the Serve part of the day, hovering shows nothing.
            if (Game.CurrentClassicGameService.StandardTime.GetCurrentDayTime != DayTimeType.Serve)
                return;

            if (daySkippingPanel.AllConditionsAreMet())
                return;

            DetermineTooltipMessage();

            base.OnPointerEnter(eventData);
        }

        /// <summary>
        /// If no check matches, localizationId keeps its previous key.
        /// </summary>
        private void DetermineTooltipMessage()
        {
            if (daySkippingPanel.IsCriticEnabled())
            {
                localizationId = buttonDisabledCritic;
                return;
            }

            if (daySkippingPanel.IsContestDay())
            {
                localizationId = buttonDisabledContest;
                return;
            }

            if (!daySkippingPanel.IsDayTimeAppropriate())
            {
                localizationId = buttonDisabledTime;
                return;
            }
        }
    }
}
