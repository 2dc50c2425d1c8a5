/*
 * Runs one phase of quests as a set of child steps that start and end along the links between
 * them. Begin activates the phase, hides all steps and starts the first one. An iterator driven by
 * hand polls the running steps about every 0.1 seconds of unscaled time, and each step that
 * reports its end is closed at the end of the frame, which starts its next steps. The phase ends
 * once every step is either finished or was skippable and never started, and OnPhaseEnd fires
 * once.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace CS.Quests
{
    public class QuestPhase : MonoBehaviour
    {
        public int ID;

        public List<QuestStep> CurrentSteps { get; private set; }

        private List<QuestStep> steps;

        public Action<int> OnPhaseStart;
        public Action<QuestPhase> OnPhaseEnd;
        public event Action<QuestStep> SingleStepFinished;

        public string PhaseDescriptionID;

        private float nextCheckTime;
        private IEnumerator timelyCheck;
        private bool started;
        private bool phaseEnded;

        public bool Finished
        {
            get { return steps.All(x => ((!x.Initialized && x.Skipable) || ((x.Initialized && x.Done)))); }
        }

        void Awake()
        {
            steps = new List<QuestStep>(GetComponentsInChildren<QuestStep>(true));
            timelyCheck = StepEndCheck();
        }

        void Update()
        {
            if (Time.unscaledTime > nextCheckTime)
            {
                // Update advances the iterator instead of StartCoroutine, and a yielded float sets
                // the delay before the next advance.
                if (timelyCheck.MoveNext())
                {
                    if (timelyCheck.Current is float)
                    {
                        nextCheckTime = Time.unscaledTime + (float)timelyCheck.Current;
                    }
                }
            }
        }

        public void Begin()
        {
            if (!started)
            {
                CurrentSteps = new List<QuestStep>();

                gameObject.SetActive(true);

                foreach (var step in steps)
                {
                    step.gameObject.SetActive(false);
                }

                // The first step found in the hierarchy starts the phase; a phase with no steps
                // throws here.
                BeginStep(steps[0]);

                if (OnPhaseStart != null)
                {
                    OnPhaseStart(ID);
                }

                started = true;
            }
        }

        public void EndCurrentStep()
        {
            // EndStep removes steps from CurrentSteps, so the loop walks a copy to avoid changing
            // the list it is iterating.
            var stepsCopy = new List<QuestStep>(CurrentSteps);

            stepsCopy.ForEach(x =>
            {
                x.ForceComplete();
                EndStep(x);
            });
        }

        void BeginStep(QuestStep step)
        {
            if (step != null)
            {
                // CanBeStarted counts arrivals, so a step that waits on two paths only starts on
                // the second arrival.
                if (step.CanBeStarted())
                {
                    CurrentSteps.Add(step);
                    step.gameObject.SetActive(true);
                    step.Begin();
                }
            }
        }

        void EndStep(QuestStep step)
        {
            SingleStepFinished?.Invoke(step);
            step.gameObject.SetActive(false);

            foreach (var newStep in step.NextSteps)
            {
                if (newStep != null)
                {
                    if (newStep.ShouldSkipStep())
                    {
                        // Removing a skipped step from steps keeps it out of the Finished test.
                        steps.Remove(newStep);
                    }
                    else
                    {
                        BeginStep(newStep);
                    }
                }
            }

            CurrentSteps.Remove(step);

            CheckPhaseEnd();
        }

        void CheckPhaseEnd()
        {
            if (Finished && !phaseEnded)
            {
                phaseEnded = true;

                StopCoroutine(timelyCheck);

                if (OnPhaseEnd != null)
                {
                    OnPhaseEnd(this);
                }
            }
        }

        IEnumerator StepEndCheck()
        {
            while (true)
            {
                if (CurrentSteps != null)
                {
                    if (CurrentSteps.Count > 0)
                    {
                        foreach (var step in CurrentSteps)
                        {
                            if (!step.Done)
                            {
                                if (step.CheckForStepEnd())
                                {
                                    // Ending is deferred because EndStep edits CurrentSteps, which
                                    // this foreach is still walking. The !Done test above stops
                                    // the same step from being queued again while it waits.
                                    Game.Coroutines.StartWaitForEndOfFrame(() => { EndStep(step); });
                                }
                            }
                        }
                    }
                }
                yield return 0.1f;
            }
        }
    }
}
