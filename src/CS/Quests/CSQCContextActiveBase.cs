/*
 * Completes the step when the context strategy controller reports a source and destination pair
 * that IsContextCorrect accepts. Apply subscribes to the enter, update and exit notifications,
 * then tests the current context at once, so a context that is already active finishes without
 * waiting for a new event. The base IsContextCorrect returns true, so here any notification
 * finishes; subclasses narrow this by overriding it. The handlers stay attached until OnDisable
 * removes them.
 */
using UnityEngine;

namespace CS.Quests
{
    public class CSQCContextActiveBase : CSQuestCondition
    {
        [SerializeField]
        private bool createQuest;

        [SerializeField]
        private string textLocalizationKey;

        [SerializeField]
        private string[] textParametersLocalizationKeys;

        public override void Apply()
        {
            base.Apply();

            if (createQuest)
            {
                createdQuests.Add(QuestsPanel.Me.ReportStandardQuest(TargetStep, new[] { textLocalizationKey }, textParametersLocalizationKeys));
            }

            // All three handlers share the same test; only the stage of the notification differs.
            LanleTix.Singleton<ContextStrategyController>.Me.OnBeforeEnterStrategies += HandleOnOnBeforeEnterStrategies;
            LanleTix.Singleton<ContextStrategyController>.Me.OnBeforeUpdateStrategies += HandleOnOnBeforeUpdateStrategies;
            LanleTix.Singleton<ContextStrategyController>.Me.OnBeforeExitStrategies += HandleOnOnBeforeExitStrategies;

            // A null CurrentContext skips the immediate test, so only a later notification can
            // then finish the step.
            var strategy = LanleTix.Singleton<ContextStrategyController>.Me.CurrentContext;
            if (strategy != null && IsContextCorrect(strategy.SrcData, strategy.DestData))
            {
                FinishQuests();
            }
        }

        protected virtual void OnDisable()
        {
            LanleTix.Singleton<ContextStrategyController>.Me.OnBeforeEnterStrategies -= HandleOnOnBeforeEnterStrategies;
            LanleTix.Singleton<ContextStrategyController>.Me.OnBeforeUpdateStrategies -= HandleOnOnBeforeUpdateStrategies;
            LanleTix.Singleton<ContextStrategyController>.Me.OnBeforeExitStrategies -= HandleOnOnBeforeExitStrategies;
        }

        private void HandleOnOnBeforeEnterStrategies(ContextObjectData source, ContextObjectData destination)
        {
            if (IsContextCorrect(source, destination))
            {
                FinishQuests();
            }
        }

        private void HandleOnOnBeforeUpdateStrategies(ContextObjectData source, ContextObjectData destination)
        {
            if (IsContextCorrect(source, destination))
            {
                FinishQuests();
            }
        }

        private void HandleOnOnBeforeExitStrategies(ContextObjectData source, ContextObjectData destination)
        {
            if (IsContextCorrect(source, destination))
            {
                FinishQuests();
            }
        }

        /// <summary>
        /// The default accepts every pair, including nulls. Overrides receive the same arguments
        /// from Apply and from all three handlers.
        /// </summary>
        protected virtual bool IsContextCorrect(ContextObjectData source, ContextObjectData destination)
        {
            return true;
        }
    }
}
