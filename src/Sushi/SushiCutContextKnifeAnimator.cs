/*
 * Plays a correct or incorrect knife cut animation and calls back once the animator has left that
 * state. Only one cut may run at a time, so starting another while IsAnimating throws. cutId tags
 * each wait, so a wait left over from an earlier play does nothing once a newer play has started.
 */
using System;
using UnityEngine;

namespace Sushi
{
    public class SushiCutContextKnifeAnimator : MonoBehaviour
    {
        [SerializeField] Animator animator;
        [SerializeField] string correctCutStateName;
        [SerializeField] string incorrectCutStateName;
        [SerializeField] string idleStateName;

        Action finishedCallback;
        int cutId;
        
        public bool IsAnimating { get; private set; }
        
        public void PlayCorrectCut(Action finished)
        {
            if (IsAnimating)
                throw new InvalidOperationException();

            finishedCallback = finished;
            IsAnimating = true;
            animator.Play(correctCutStateName);
            // Applies the Play at once, so the wait below does not see the previous state and
            // finish immediately.
            animator.Update(0f);
            int id = ++cutId;
            Game.Coroutines.StartWaitForPredicate(IsPerformingCorrectCut, () =>
            {
                if (id != cutId)
                    return;
                IsAnimating = false;
                finishedCallback?.Invoke();
            });
        }

        public void PlayIncorrectCut(Action finished)
        {
            if (IsAnimating)
                throw new InvalidOperationException();

            finishedCallback = finished;
            IsAnimating = true;
            animator.Play(incorrectCutStateName);
            animator.Update(0f);
            int id = ++cutId;
            Game.Coroutines.StartWaitForPredicate(IsPerformingIncorrectCut, () =>
            {
                if (id != cutId)
                    return;
                IsAnimating = false;
                finishedCallback?.Invoke();
            });
        }

        /// <summary>
        /// cutId is left unchanged, so a pending wait still clears IsAnimating when the state
        /// changes, but with finishedCallback cleared it invokes nothing.
        /// </summary>
        public void Abort()
        {
            IsAnimating = false;
            animator.Play(idleStateName);
            finishedCallback = null;
        }
        
        /// <summary>
        /// Despite their names, both return true once layer 0 is no longer in the cut state, and
        /// that is what ends the wait.
        /// </summary>
        bool IsPerformingCorrectCut() => !animator.GetCurrentAnimatorStateInfo(0).IsName(correctCutStateName);
        bool IsPerformingIncorrectCut() => !animator.GetCurrentAnimatorStateInfo(0).IsName(incorrectCutStateName);
    }
}
