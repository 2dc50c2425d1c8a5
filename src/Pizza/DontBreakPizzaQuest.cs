/*
 * Completes when a day that this quest saw start ends with fewer than dontBreakCount distinct
 * containers broken. DayStarted marks the day as started and zeroes the count, MovableBroken
 * raises the count for each container not broken before, and DayEnded checks it against the limit.
 * Until a day starts, a separate localization key is shown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Pizza
{
    [CreateAssetMenu(fileName = "DontBreakPizzaQuest", menuName = "Pizza/Quests/DontBreakPizzaQuest")]
    public class DontBreakPizzaQuest : PizzaQuest
    {
        [SerializeField]
        private int dontBreakCount;
        
        [SerializeField]
        private string dayNotStartedLocalizationKey;

        /// <summary>
        /// GlobalIds of containers already counted, so breaking the same container again does not
        /// raise value.
        /// </summary>
        private List<int> alreadyBroken = new List<int>(); 
        
        /// <summary>
        /// Stays false until DayStarted fires. This keeps an end-of-day event from completing the
        /// quest for a day whose start was not observed.
        /// </summary>
        private bool dayStarted;
        
        public override string LocalizationKey =>
            dayStarted ? base.LocalizationKey : dayNotStartedLocalizationKey;

        protected override object[] GetLocalizationParams()
        {
            return new object[]
            {
                value,
                dontBreakCount
            };
        }

        public override string GetDebug()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("value: ").Append(value).AppendLine();
            stringBuilder.Append("dontBreakCount: ").Append(dontBreakCount).AppendLine();
            stringBuilder.Append("dayStarted: ").Append(dayStarted).AppendLine();
            return stringBuilder.ToString();
        }

        public override void Activate(Action<PizzaQuest> onCompleted, bool reset)
        {
            base.Activate(onCompleted, reset);
            MovablePhysics.MovableBroken += MovablePhysics_MovableBroken;
            Game.CurrentPizzaGameService.DayFlow.DayStarted += Me_DayStarted;
            Game.CurrentPizzaGameService.DayFlow.DayEnded += Me_DayEnded;
            if (reset)
            {
                value = 0;
                dayStarted = false;
            }
        }
        
        public override void Deactivate()
        {
            base.Deactivate();
            MovablePhysics.MovableBroken -= MovablePhysics_MovableBroken;
            Game.CurrentPizzaGameService.DayFlow.DayStarted -= Me_DayStarted;
            Game.CurrentPizzaGameService.DayFlow.DayEnded -= Me_DayEnded;
        }

        private void MovablePhysics_MovableBroken(IMovable movable)
        {
            // Only Container movables count; other broken movables are ignored.
            if (movable is Container)
            {
                if (!alreadyBroken.Contains(movable.GlobalId))
                {
                    value++;
                }

                // The id is added even when it is already present; only membership is checked.
                alreadyBroken.Add(movable.GlobalId);
            }
        }
        
        private void Me_DayStarted()
        {
            dayStarted = true;
            value = 0;
        }

        private void Me_DayEnded()
        {
            // With dontBreakCount 3, ending the day at value 2 completes the quest; ending it at
            // value 3 does not.
            if (dayStarted && value < dontBreakCount)
                Complete();
        }
        
        public override PizzaQuestSave Save()
        {
            return new DontBreakPizzaQuestSave(Id, value, dayStarted);
        }

        public override void Load(PizzaQuestSave save)
        {
            base.Load(save);
            if (save is DontBreakPizzaQuestSave dontBreakPizzaQuestSave)
            {
                // Restores whether the day had started, so a day that was in progress when saved
                // can still complete at its end.
                dayStarted = dontBreakPizzaQuestSave.dayStarted;
            }
        }
        
        public class DontBreakPizzaQuestSave : PizzaQuestSave
        {
            public bool dayStarted;

            public DontBreakPizzaQuestSave(){}

            public DontBreakPizzaQuestSave(int questId, float value, bool dayStarted) : base(questId, value)
            {
                this.dayStarted = dayStarted;
            }
        }
    }
}
