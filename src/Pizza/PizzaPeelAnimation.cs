/*
 * Plays the peel's pick-up and put-down animations and times their callbacks with coroutine waits
 * rather than animation progress. Each call fires its trigger. After the configured lead time it
 * calls the caller's callback and then the matching event, and after the full clip length it calls
 * the end callback. PizzaPeel listens to OnPutDownPizza.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Pizza
{
    public class PizzaPeelAnimation : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private string pickUpPizzaAnimationKey = "PickUpPizza";

        [Header("Pick Up Animation")]
        [SerializeField]
        private AnimationClip pickupAnimation;

        [SerializeField]
        private float animTimeBeforePickUp;

        [SerializeField]
        private string putDownPizzaAnimationKey = "PutDownPizza";

        [Header("Put Down Animation")]
        [SerializeField]
        private AnimationClip putDownAnimation;

        [SerializeField]
        private float animTimeBeforePutDown;

        public float AnimTimeBeforePickup => animTimeBeforePickUp;
        /// <summary>
        /// This is the time left in the clip after the hand-off; for example, a 1.5 s clip with 0.6
        /// s before pick-up leaves 0.9 s.
        /// </summary>
        public float AnimTimeAfterPickup => pickupAnimation.length - animTimeBeforePickUp;

        public float AnimTimeBeforePutDown => animTimeBeforePutDown;
        public float AnimTimeAfterPutDown => putDownAnimation.length - animTimeBeforePutDown;

        public event Action OnPutDownPizza;

        public event Action OnPickUpPizza;

        public void PickUpPizza(Action onAnimationEnd, Action onPickupPizza = null)
        {
            animator?.SetTrigger(pickUpPizzaAnimationKey);
            // Both waits start from this call, so the lead time and the clip length are both
            // measured from the trigger.
            Game.Coroutines.StartWaitForSeconds(() => { onPickupPizza?.Invoke(); PickUpPizzaAnimationEvent(); }, AnimTimeBeforePickup);
            Game.Coroutines.StartWaitForSeconds(() => { onAnimationEnd?.Invoke(); }, pickupAnimation.length);
        }

        public void PutDownPizza(Action onAnimationEnd = null, Action onPutDownPizza = null)
        {
            animator?.SetTrigger(putDownPizzaAnimationKey);
            Game.Coroutines.StartWaitForSeconds(() => { onPutDownPizza?.Invoke(); PutDownPizzaAnimationEvent(); }, AnimTimeBeforePutDown);
            Game.Coroutines.StartWaitForSeconds(() => { onAnimationEnd?.Invoke(); }, putDownAnimation.length);
        }

        public void PickUpPizzaAnimationEvent()
        {
            OnPickUpPizza?.Invoke();
        }

        public void PutDownPizzaAnimationEvent()
        {
            OnPutDownPizza?.Invoke();
        }
    }
}
