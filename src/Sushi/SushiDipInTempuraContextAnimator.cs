/*
 * Positions a movable just above a container's liquid surface and dips it into the liquid each
 * time the minigame reports a successful sequence element. Init subscribes to the minigame,
 * computes the two positions from the liquid height and the movable's world-space height, then
 * reparents the movable under movableParentTransform and tweens it into place. Each success kills
 * any running dip and plays a down-then-up sequence on the parent. Deinit unsubscribes and clears
 * the references, so Init can be called again afterwards.
 */
using System;
using DG.Tweening;
using Sushi.Minigames;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SushiDipInTempuraContextAnimator : MonoBehaviour
    {
        [SerializeField] float singleDipDuration = 0.2f;
        [SerializeField] private Container container;
        [SerializeField] private Transform movableParentTransform;

        private Vector3 positionAboveLiquid;
        private Vector3 positionInLiquid;

        private IMovable movable;
        private InputSequenceMinigame minigame;

        private Sequence sequence;

        public void Init
        (
            InputSequenceMinigame minigame,
            IMovable movable,
            float initialMoveSpeed,
            Action finished
        )
        {
            // A non-null minigame marks the initialized state, so a second Init without Deinit is
            // rejected.
            if (this.minigame != null)
            {
                throw new InvalidOperationException("Can't init because is initialized already.");
            }

            this.minigame = minigame ?? throw new ArgumentNullException(nameof(minigame));
            this.movable = movable ?? throw new ArgumentNullException(nameof(movable));

            this.minigame.SequenceElementSuccess += MinigameOnSequenceElementSuccess;

            CalculatePositions();
            MoveMovableToStart(initialMoveSpeed, finished);
        }

        private void CalculatePositions()
        {
            // Both positions keep this object's x and z and take y from the water surface. With
            // the surface at y 1 and a movable 0.3 high, the dip point is at 0.7 and the resting
            // point at 1.3.
            var containerWaterTransform = container.WaterSurface.surfaceRenderer.transform;
            var containerLiquidPosition = containerWaterTransform.position;
            var movableHeight =
                LanleTix.Utils.GetTransformedBounds(movable.LocalSpaceBounds,
                    movable.gameObject.transform.localToWorldMatrix).size.y;

            positionInLiquid = transform.position.With(y: containerLiquidPosition.y);
            positionAboveLiquid = positionInLiquid + Vector3.up * movableHeight;
            positionInLiquid -= Vector3.up * movableHeight;
        }

        private void MoveMovableToStart(float initialMoveSpeed, Action completed)
        {
            movableParentTransform.rotation = Quaternion.identity;
            movableParentTransform.position = positionAboveLiquid;

            // Parenting before the tween lets the dips move only the parent while the movable
            // stays at local zero.
            movable.gameObject.transform.SetParent(movableParentTransform);

            // initialMoveSpeed is passed as the tween's duration in seconds, and the caller's
            // callback fires when the tween completes.
            movable.gameObject.transform.DOLocalMove(Vector3.zero, initialMoveSpeed)
                .OnComplete(() => completed?.Invoke());
        }

        public void Deinit()
        {
            if (minigame == null)
            {
                throw new InvalidOperationException("Can't deinit because isn't initialized.");
            }

            minigame.SequenceElementSuccess -= MinigameOnSequenceElementSuccess;
            minigame = null;
            movable = null;

            EnsureSequenceIsKilled();
        }

        /// <summary>
        /// With singleDipDuration 0.2, the movable goes down for 0.1 s and back up for 0.1 s. The
        /// new DOMove starts wherever a killed dip left the parent.
        /// </summary>
        private void MinigameOnSequenceElementSuccess(InputSequenceElement element)
        {
            EnsureSequenceIsKilled();

            sequence = DOTween.Sequence();
            sequence.Append(movableParentTransform.DOMove(positionInLiquid, singleDipDuration / 2f));
            sequence.Append(movableParentTransform.DOMove(positionAboveLiquid, singleDipDuration / 2f));
        }

        private void EnsureSequenceIsKilled()
        {
            // The sequence is killed only while it is still active, so a finished dip is left
            // alone.
            if (sequence != null && sequence.IsActive())
            {
                sequence.Kill();
                sequence = null;
            }
        }
    }
}
