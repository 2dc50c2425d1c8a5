/*
 * Drives the visuals of rolling a movable in flour during an input-sequence minigame. Init may run
 * only once until Deinit. It stores the movable and the minigame, subscribes so that each
 * successful sequence element fires the roll trigger, and tweens the movable onto a holder raised
 * to the top of the loose objects. Deinit unsubscribes, clears both references and returns the
 * animator to its default state.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using Sushi.Minigames;
using UnityEngine;
using LanleTix;

namespace Sushi {
    public class SushiRollInFlourContextAnimator : MonoBehaviour {
        [SerializeField] private LooseObjectsHolder looseObjectsHolder;
        [SerializeField] private Transform movableHolderTransform;
        [SerializeField] private Transform movableParentTransform;
        [SerializeField] private Animator animator;
        [SerializeField] private string defaultStateName;
        [SerializeField] private string rollTriggerName;
        [CanBeNull] private IMovable movable;
        [CanBeNull] private InputSequenceMinigame minigame;
        
        public void Init(InputSequenceMinigame minigame, IMovable movable, float initialMoveSpeed, Action completed) {
            if (this.minigame != null) {
                throw new InvalidOperationException("Can't init because is initialized already.");
            }

            this.movable = movable ?? throw new ArgumentNullException(nameof(movable));
            this.minigame = minigame ?? throw new ArgumentNullException(nameof(minigame));

            this.minigame.SequenceElementSuccess += MinigameOnSequenceElementSuccess;
            MoveMovableToStart(initialMoveSpeed, completed);
        }

        private void MoveMovableToStart(float initialMoveSpeed, Action completed) {
            var desiredYPos = ApproximateLooseObjectsWorldYPos();
            
            movableHolderTransform.localPosition = Vector3.zero;
            movableHolderTransform.localRotation = Quaternion.identity;
            // The holder is reset to its parent's origin and then raised to the highest world Y
            // among the loose products' bounds. With no loose products this stays float.MinValue.
            movableHolderTransform.position = movableHolderTransform.position.With(y: desiredYPos);

            movable.gameObject.transform.SetParent(movableParentTransform);
            // initialMoveSpeed serves as the duration of both tweens, and only the rotation
            // tween's completion calls the callback.
            movable.gameObject.transform.DOLocalMove(Vector3.zero, initialMoveSpeed);
            movable.gameObject.transform.DOLocalRotateQuaternion(CalculateLocalRotation(), initialMoveSpeed)
                .OnComplete(() => completed?.Invoke());
        }

        private float ApproximateLooseObjectsWorldYPos() {
            var maxWorldY = float.MinValue;
            foreach (var looseProduct in looseObjectsHolder.LooseProductsRead) {
                var part = looseProduct.TargetProductPart;
                var transformedBounds = part.LocalSpaceBounds.GetTransformedBounds(part.transform.localToWorldMatrix);
                maxWorldY = Mathf.Max(maxWorldY, transformedBounds.max.y);
            }

            return maxWorldY;
        }

        private Quaternion CalculateLocalRotation() {
            var movableBoundsSize = movable.LocalSpaceBounds.size;

            var shortestAxis = Utils.GetShortestAxis(movableBoundsSize);
            var longestAxis = Utils.GetLongestAxis(movableBoundsSize);
            // The inverse of a look rotation built from the two axes turns the movable so that its
            // shortest bounds axis points along the parent's up axis and its longest lies along
            // the parent's x axis.
            return Quaternion.Inverse(Quaternion.LookRotation(Vector3.Cross(shortestAxis, longestAxis), shortestAxis));
        }

        public void Deinit() {
            if (minigame == null) {
                throw new InvalidOperationException("Can't deinit because isn't initialized.");
            }

            minigame.SequenceElementSuccess -= MinigameOnSequenceElementSuccess;
            
            minigame = null;
            movable = null;
            
            // Deinit throws if called without a prior Init, so each Init pairs with exactly one
            // Deinit.
            animator.Play(defaultStateName);
        }

        private void MinigameOnSequenceElementSuccess(InputSequenceElement element) {
            animator.SetTrigger(rollTriggerName);
        }
    }
}
