/*
 * Drives the visible motion of a deep-fryer basket and its frying particle effect. DOTween
 * animates the lid's Rigidbody rotation and moves the basket between marker transforms placed in
 * the editor, reporting back to the caller through completion callbacks. SetTransforms snaps both
 * parts instantly to match a given state, while the Play methods animate. Before the lid closes,
 * the collision checker is asked whether anything blocks it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using LanleTix;

namespace Baking
{
    public class BakingDeepFryerBasketVisuals : MonoBehaviour
    {
        [SerializeField] private Rigidbody coverRigidbody;
        [SerializeField] private Transform basketTransform;
        [SerializeField] private BakingDeepFryerBasketCollisionChecker collisionChecker;
        [SerializeField] private float coverAnimationSeconds = .5f;
        [SerializeField] private float movementAnimationSeconds = 2;
        [SerializeField] private Transform coverOpenedTransformSetup;
        [SerializeField] private Transform coverClosedTransformSetup;
        [SerializeField] private Transform basketTopPosition;
        [SerializeField] private Transform basketBottomPosition;
        [SerializeField] private ParticleSystem fryingParticleSystem;

        /// <summary>
        /// The lid closes only when nothing is in its path. Otherwise the blocking clickables get a
        /// red outline and onBreakCallback runs instead of onFinishedCallback.
        /// </summary>
        public void PlayCoverClose(System.Action onFinishedCallback, System.Action onBreakCallback)
        {
            // When the lid is blocked, no tween starts and the break callback fires synchronously,
            // before this method returns.
            if (collisionChecker.CheckCoverMovementCollision(out HashSet<Clickable> collidedClickables))
            {
                ShowBlockedOutline(collidedClickables);
                onBreakCallback?.Invoke();
                return;
            }

            // Rotates to the closed marker's world Euler angles over coverAnimationSeconds; the
            // finished callback fires only when the tween completes.
            coverRigidbody.DORotate(coverClosedTransformSetup.rotation.eulerAngles, coverAnimationSeconds).OnComplete(() =>
            {
                onFinishedCallback?.Invoke();
            });
        }
        
        public void PlayCoverOpen(System.Action onFinishedCallback)
        {
            // Opening has no collision check and always starts the tween.
            coverRigidbody.DORotate(coverOpenedTransformSetup.rotation.eulerAngles, coverAnimationSeconds).OnComplete(() =>
            {
                onFinishedCallback?.Invoke();
            });
        }
        
        /// <summary>
        /// Snaps without animation. A transitional state is placed at its destination, so MovingUp
        /// uses the top marker and Closing uses the closed rotation. Values not listed in a switch
        /// leave that part where it is.
        /// </summary>
        public void SetTransforms(BakingDeepFryerBasket.BasketState basketState, BakingDeepFryerBasket.BasketCoverState basketCoverState)
        {
            switch (basketState)
            {
                case BakingDeepFryerBasket.BasketState.Up:
                case BakingDeepFryerBasket.BasketState.MovingUp:
                    basketTransform.position = basketTopPosition.position;
                    break;
                case BakingDeepFryerBasket.BasketState.Down:
                case BakingDeepFryerBasket.BasketState.MovingDown:
                    basketTransform.position = basketBottomPosition.position;
                    break;
            }
            
            switch (basketCoverState)
            {
                case BakingDeepFryerBasket.BasketCoverState.Opened:
                case BakingDeepFryerBasket.BasketCoverState.Opening:
                    // Sets the transform's rotation directly instead of tweening the Rigidbody.
                    coverRigidbody.transform.rotation = coverOpenedTransformSetup.rotation;
                    break;
                case BakingDeepFryerBasket.BasketCoverState.Closed:
                case BakingDeepFryerBasket.BasketCoverState.Closing:
                    coverRigidbody.transform.rotation = coverClosedTransformSetup.rotation;
                    break;
            }
        }
        
        public void PlayMoveDown(System.Action onFinishedCallback)
        {
            // Tweens to the bottom marker over movementAnimationSeconds; the marker's position is
            // read when the tween starts.
            basketTransform.DOMove(basketBottomPosition.position, movementAnimationSeconds).OnComplete(() =>
            {
                onFinishedCallback?.Invoke();
            });
        }
        
        public void PlayMoveUp(System.Action onFinishedCallback)
        {
            basketTransform.DOMove(basketTopPosition.position, movementAnimationSeconds).OnComplete(() =>
            {
                onFinishedCallback?.Invoke();
            });
        }
        
        public void PlayFryingParticles()
        {
            // Starts the effect only when it is not already running, so repeated calls do not
            // restart it.
            if (fryingParticleSystem != null && !fryingParticleSystem.isPlaying)
                fryingParticleSystem?.Play();
        }
        
        public void StopFryingParticles()
        {
            // Stops only a running effect; a missing particle system is ignored.
            if (fryingParticleSystem != null && fryingParticleSystem.isPlaying)
                fryingParticleSystem?.Stop();
        }

        private void ShowBlockedOutline(HashSet<Clickable> clickables)
        {
            foreach (var clickable in clickables)
                clickable.ShowRedOutline();
        }
    }
}
