/*
 * Triggers the spatula's omelette-roll animation and calls back once the animator reaches a
 * configured finished state. RollOmelette stores the callback, and Update polls the base layer
 * each frame until that state is current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    public class SushiSpatulaAnimator : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private List<string> rollOmeletteTriggerNames;
        [SerializeField] private string rollOmeletteFinishedStateName;
        private Action finishedCallback;
        private string finishedCallbackStateName;

        /// Animates the spatula for the rolled tamagoyaki.
        /// The method stops when the roll omelette finished state is applied.
        /// Use callback to invoke the corresponding methods when the roll is done.
        public void RollOmelette(int stageIndex, Action onAnimationEnd)
        {
            // With no finished state name set, nothing is animated and the callback runs at once.
            if (rollOmeletteFinishedStateName.Length < 1)
            {
                onAnimationEnd?.Invoke();
                return;
            }

            // Out-of-range stages map to the nearest trigger. With three triggers, stage 5 uses
            // the last one and stage -1 uses the first.
            stageIndex = Mathf.Clamp(stageIndex, 0, rollOmeletteTriggerNames.Count - 1);
            var triggerName = rollOmeletteTriggerNames[stageIndex];
            animator?.SetTrigger(triggerName);

            // A second call before the finish replaces the pending callback, so only the latest
            // one runs.
            finishedCallback = onAnimationEnd;
            finishedCallbackStateName = rollOmeletteFinishedStateName;
        }

        private void Update()
        {
            if (finishedCallback != null && finishedCallbackStateName != null)
            {
                var isInFinishedState =
                    animator.GetCurrentAnimatorStateInfo(0)
                        .IsName(finishedCallbackStateName);

                // The callback is cleared right after it runs, so it fires only once per roll.
                if (isInFinishedState)
                {
                    finishedCallback?.Invoke();
                    finishedCallback = null;
                    finishedCallbackStateName = string.Empty;
                }
            }
        }
    }
}
