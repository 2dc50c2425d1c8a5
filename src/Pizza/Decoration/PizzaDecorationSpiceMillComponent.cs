/*
 * Lets the player hold a spice mill over a pizza and grind onto it. When triggered with a mill as
 * the provider, the mill's rigidbody is made kinematic, taken off its spawn point and tweened onto
 * a fixed horizontal plane. Each later step follows the virtual cursor over the pizza and grinds
 * on a left click. InitFromProvider must run before Trigger, since it records the mill, its
 * rigidbody and the pose to return to. Deactivating tweens the mill back; when the rotate tween
 * finishes, physics is restored, the mill is re-registered on its old spawn point and the
 * component forgets it.
 */
using DG.Tweening;
using System;
using UnityEngine;
using LanleTix;

namespace Pizza.Decoration
{
    public class PizzaDecorationSpiceMillComponent : MonoBehaviour, IPizzaDecorationInputSystemComponent
    {
        /// <summary>
        /// Duration of both the move and rotate tweens, in both directions.
        /// </summary>
        [SerializeField] private float moveAnimationTime = 0.25f;
        /// <summary>
        /// Its y fixes the height the mill is carried at. MoveToBeginPosition moves this transform
        /// to the given point at that height.
        /// </summary>
        [SerializeField] private Transform positionXZPlaneReference;
        /// <summary>
        /// Rotation the mill turns to on activation.
        /// </summary>
        [SerializeField] private Transform rotationReference;
        private Camera currentCamera;

        public event Action<bool> Triggered;

        public bool IsTriggered { get; private set; }
        public bool CanUpdate => true;
        public PizzaDecorationInputSystemType SystemType => PizzaDecorationInputSystemType.SpiceMill;

        /// <summary>
        /// Each tween property becomes null in its own OnComplete. TweenersAreCompleted relies on
        /// this to block StepUpdate while either tween is running.
        /// </summary>
        private Tweener RigidbodyMoveTweener { get; set; }
        private Tweener RigidbodyRotateTweener { get; set; }
        private SpiceMillProduct TargetSpiceMillProduct { get; set; }
        private Rigidbody RigidbodyToMove { get; set; }

        private SpawnPoint SpiceMillOriginalSpawnPoint { get; set; }
        private Vector3 SpiceMillOriginalPosition { get; set; }
        private Quaternion SpiceMillOriginalRotation { get; set; }

        /// <summary>
        /// Running tweens are jumped to their end before any new tween starts.
        /// </summary>
        public void Trigger(bool active, Vector3 position)
        {
            RigidbodyMoveTweener?.Complete();
            RigidbodyRotateTweener?.Complete();

            if (active)
            {
                currentCamera = Camera.main;
            }

            // Without a rigidbody recorded by InitFromProvider, no movement happens in either
            // direction.
            if (active && RigidbodyToMove != null)
            {
                MoveToBeginPosition(position);
            }
            else if (!active && RigidbodyToMove != null)
            {
                MoveToOriginalPosition();
            }

            // The mill's sight controller stops checking angle and in-hand state while the mode is
            // active.
            TargetSpiceMillProduct?.SightController?.SetIgnoreAngleCheck(active);
            TargetSpiceMillProduct?.SightController?.SetIgnoreCheckInHand(active);

            Triggered?.Invoke(active);
        }

        /// <summary>
        /// Records the spawn point to return to and unregisters the mill from it. The rigidbody is
        /// made kinematic with collisions off, so physics does not move the mill and it hits
        /// nothing while carried.
        /// </summary>
        private void MoveToBeginPosition(Vector3 position)
        {
            SpiceMillOriginalSpawnPoint = TargetSpiceMillProduct.OwnerSpawnPoint;
            TargetSpiceMillProduct.OwnerSpawnPoint?.UnregisterMovable();

            position.y = positionXZPlaneReference.position.y;
            positionXZPlaneReference.position = position;
            RigidbodyToMove.IsKinematicExtended(true);
            RigidbodyToMove.detectCollisions = false;

            RigidbodyMoveTweener = RigidbodyToMove.DOMove(
                    endValue: positionXZPlaneReference.transform.position,
                    duration: moveAnimationTime
                )
                .OnComplete(() => RigidbodyMoveTweener = null);

            RigidbodyRotateTweener = RigidbodyToMove.DORotate(
                    endValue: rotationReference.transform.rotation.eulerAngles,
                    duration: moveAnimationTime,
                    RotateMode.Fast
                )
                .OnComplete(() => RigidbodyRotateTweener = null);
        }

        /// <summary>
        /// Only the rotate tween's completion restores physics and clears the stored mill.
        /// StepUpdate then stays idle until InitFromProvider runs again.
        /// </summary>
        private void MoveToOriginalPosition()
        {
            RigidbodyMoveTweener = RigidbodyToMove.DOMove(
                    endValue: SpiceMillOriginalPosition,
                    duration: moveAnimationTime
                )
                .OnComplete(() => RigidbodyMoveTweener = null);

            RigidbodyRotateTweener = RigidbodyToMove.DORotate(
                    endValue: SpiceMillOriginalRotation.eulerAngles,
                    duration: moveAnimationTime,
                    RotateMode.Fast
                )
                .OnComplete(() =>
                {
                    RigidbodyToMove.IsKinematicExtended(false);
                    RigidbodyToMove.detectCollisions = true;
                    SpiceMillOriginalSpawnPoint?.RegisterMovable(TargetSpiceMillProduct);
                    SpiceMillOriginalSpawnPoint = null;
                    TargetSpiceMillProduct = null;
                    RigidbodyToMove = null;
                    RigidbodyRotateTweener = null;
                });
        }

        /// <summary>
        /// Idle until a mill is set and both tweens have finished. The result is always 0.
        /// </summary>
        public float StepUpdate(IPizzaDecorationInputProvider provider)
        {
            if (TargetSpiceMillProduct == null || !TweenersAreCompleted())
            {
                return 0f;
            }

            TryMoveSpiceMill();
            TryUseSpiceMill();

            return 0f;
        }

        private bool TweenersAreCompleted()
        {
            return RigidbodyMoveTweener == null && RigidbodyRotateTweener == null;
        }

        /// <summary>
        /// First finds the pizza ahead of the camera to get its centre and clamp radius. If the
        /// cursor is over an Ingredient-layer collider, the mill moves to that hit at plane height.
        /// Otherwise, a Paintable hit farther than the radius puts the mill on the circle's edge at
        /// the pizza centre's height. If neither applies, the mill stays put.
        /// </summary>
        private void TryMoveSpiceMill()
        {
            var ingredientLayerMask = LayerMask.GetMask("Ingredient");
            var targetPosition = Vector3.zero;
            var targetDistanceClamp = 0f;

            if (RaycastHelpers.TryHitFromPosition(currentCamera.transform.position, currentCamera.transform.forward,
                float.MaxValue, ingredientLayerMask, null, out PizzaBase pizzaBase, out Vector3 pizzaNewPosition, keepLooking: true))
            {
                targetPosition = pizzaBase.transform.position;
                targetDistanceClamp = pizzaBase.PizzaIngredientsComponent.PizzaSizeClampDistance;
            }

            var virtualCursorWorldPosition = CS.GUI.GUIKitchen.Me.WorldSpaceVirtualCursor.transform.position;
            // This raycast is limited to 100 units, while the camera raycast has no limit.
            var raycastDistance = 100f;
            var layer = LayerMask.GetMask("Ingredient");

            if (RaycastHelpers.TryHitFromScreenPosition(virtualCursorWorldPosition, raycastDistance, layer, null,
                out PizzaBase _, out Vector3 hit, keepLooking: true))
            {
                hit.y = positionXZPlaneReference.transform.position.y;
                RigidbodyToMove.MovePosition(hit);
            }
            else if (RaycastHelpers.TryHitLayerFromScreenPosition(CS.GUI.GUIKitchen.Me.WorldSpaceVirtualCursor.transform.position, float.MaxValue,
                    LayerMask.GetMask("Paintable"), out GameObject _, out Vector3 hitClamp) &&
                targetDistanceClamp > 0f &&
                Vector3.Distance(targetPosition, hitClamp) > targetDistanceClamp)
            {
                // Example: centre (0,0,0), radius 0.3, hit (0.5,0.1,0). The y is flattened to 0,
                // the direction is (1,0,0), and the mill moves to (0.3,0,0).
                hitClamp.y = targetPosition.y;
                var directionToEnd = hitClamp - targetPosition;
                var directionStandardized = directionToEnd.normalized;
                RigidbodyToMove.MovePosition(
                    targetPosition + directionStandardized * targetDistanceClamp
                );
            }
        }

        private void TryUseSpiceMill()
        {
            // GetButtonDown gives one grind per press, not one per frame.
            if (TargetSpiceMillProduct != null && Game.Input.LeftClick.GetButtonDown(true, "pizza_decorate_product"))
            {
                TargetSpiceMillProduct.SpawnNormalAmount();
            }
        }

        /// <summary>
        /// A provider that is not a mill leaves both target and rigidbody null. The return pose is
        /// captured here, not when Trigger runs.
        /// </summary>
        public void InitFromProvider(IPizzaDecorationInputProvider inputProvider)
        {
            TargetSpiceMillProduct = inputProvider as SpiceMillProduct;
            RigidbodyToMove = TargetSpiceMillProduct?.PhysicsController?.MoveRigidbody;
            if (RigidbodyToMove != null)
            {
                SpiceMillOriginalPosition = RigidbodyToMove.position;
                SpiceMillOriginalRotation = RigidbodyToMove.rotation;
            }
        }

        public void Kill()
        {
        }

        public bool IsValidForSystemType(PizzaDecorationInputSystemType systemType)
        {
            return systemType == PizzaDecorationInputSystemType.SpiceMill;
        }
    }
}
