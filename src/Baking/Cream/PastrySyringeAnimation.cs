/*
 * Fires the syringe's open and close animator triggers and calls back after a delay equal to the
 * current state length on layer 0.
 */
using System;
using UnityEngine;

namespace Baking.Cream
{
    public sealed class PastrySyringeAnimation : MonoBehaviour
    {
        [Header("Pastry Syringe Animation")]
        [SerializeField] private Animator animator;
        [SerializeField] private string openAnimationKey = "Open";
        [SerializeField] private string closeAnimationKey = "Close";

        public void Open(Action callback)
        {
            animator?.SetTrigger(openAnimationKey);
            Game.Coroutines.StartWaitForSeconds(() => { callback?.Invoke(); }, GetCurrentAnimationLength());
        }
        
        public void Close(Action callback)
        {
            animator?.SetTrigger(closeAnimationKey);
            Game.Coroutines.StartWaitForSeconds(() => { callback?.Invoke(); }, GetCurrentAnimationLength());
        }

        /// <summary>
        /// Length of the state playing on layer 0 at the moment of the call; it is 0 when no
        /// animator is assigned, so the callback then runs after a zero delay.
        /// </summary>
        public float GetCurrentAnimationLength()
            => animator?.GetCurrentAnimatorStateInfo(0).length ?? 0;
    }
}
