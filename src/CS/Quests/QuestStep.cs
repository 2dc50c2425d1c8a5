/*
 * A single quest step that collects setup, finale, finish-condition and reminder components from
 * its children and drives them through its life. Begin reports the step to the quests panel,
 * initializes once and applies the setup elements. The phase polls CheckForStepEnd, and once all
 * conditions pass the step is marked done and its finale elements and onComplete run.
 * ForceComplete reaches the same end without checking, while CanBeStarted and ShouldSkipStep let
 * the phase decide whether a linked step runs.
 */
using UnityEngine.Events;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using CS.CookingSchool;

namespace CS.Quests
{
    public class QuestStep : MonoBehaviour
    {
        public System.Action onComplete;

        [Tooltip("How many quest paths must reach this quest to start it - in most cases leave it at 1.")]
        public int pathsToStart = 1;

        [SerializeField] bool allowEmptyDescriptionIDForUI;

        [SerializeField] string descriptionID;

        /// <summary>
        /// targetStep is another step, which quest conditions read as their TargetStep.
        /// </summary>
        [SerializeField] QuestStep targetStep;

        public QuestStep TargetStep
        {
            get { return targetStep; }
        }

        [SerializeField] bool skipable;

        public bool SkipNext;

        [SerializeField] List<QuestStep> nextSteps;

        public List<QuestStep> NextSteps
        {
            get { return nextSteps; }
        }

        public bool Skipable
        {
            get { return skipable; }
        }

        protected List<ICookSchoolTaskSetupElement> setup = new List<ICookSchoolTaskSetupElement>();
        protected List<ICookSchoolTaskSetupElement> finale = new List<ICookSchoolTaskSetupElement>();

        private List<ICookSchoolTaskFinishCondition> conditions = new List<ICookSchoolTaskFinishCondition>();

        private int counterToStart;

        public bool Done { get; private set; }

        public bool Initialized { get; private set; }

        public int ConditionsCount
        {
            get { return conditions?.Count ?? 0; }
        }

        private CookSchoolTaskReminder[] reminders;

        public void Init()
        {
            if (Initialized)
                return;

            foreach (var elem in GetComponentsInChildren<ICookSchoolTaskSetupElement>(true))
            {
                var setupOrFinaleElement = elem as ICookSchoolTaskSetupOrFinaleElement;

                if (setupOrFinaleElement == null || !setupOrFinaleElement.AtFinale)
                {
                    setup.Add(elem);
                }
                else if(setupOrFinaleElement.AtFinale)
                {
                    finale.Add(elem);
                }
            }

            conditions = GetComponentsInChildren<ICookSchoolTaskFinishCondition>(true).ToList();
            reminders = GetComponentsInChildren<CookSchoolTaskReminder>(true);
            Initialized = true;
        }

        void SetupAtStart()
        {
            foreach (var elem in setup)
            {
                elem.Apply();
            }
        }

        public void SetupAtFinish()
        {
            foreach (var elem in finale)
            {
                elem.Apply();
            }

            onComplete?.Invoke();
        }

        public bool CanBeStarted()
        {
            counterToStart++;
            // Exact equality means the step starts once: with pathsToStart 2 the first arrival
            // returns false, the second true and any later ones false.
            return counterToStart == pathsToStart;
        }

        public virtual bool ShouldSkipStep()
        {
            return SkipNext;
        }

        public void Begin()
        {
            // The panel is told only when there is a description id or an empty one is allowed.
            if (descriptionID.Length > 0 || allowEmptyDescriptionIDForUI)
            {
                QuestsPanel.Me.StartNewQuestStep(descriptionID, this);
            }

            Init();

            SetupAtStart();
        }

        public bool CheckForStepEnd()
        {
            // Done stays set, so the conditions are not checked again after the step has finished.
            if (Done)
                return true;

            Done = true;

            // Every condition's Check runs even after one fails, and with no conditions the step
            // ends on its first check.
            foreach (var condition in conditions)
            {
                Done &= condition.Check();
            }

            if (Done)
            {
                SetupAtFinish();
            }

            return Done;
        }

        public void ForceComplete()
        {
            // This guard keeps the finale and onComplete from running a second time.
            if (!Done)
            {
                Done = true;
                SetupAtFinish();
            }
        }

        private void Update()
        {
            if (GameManager.Paused)
            {
                return;
            }

            UpdateReminders();
        }

        private void UpdateReminders()
        {
            // Reminders stay null until Init, so ticking is skipped before then.
            if (reminders == null)
                return;

            foreach (var r in reminders)
            {
                r.Tick(Time.unscaledDeltaTime);
            }
        }
    }
}
