/*
 * Drives a rolling pin over pizza dough. Trigger(true) caches the main camera, raises the static
 * FlowEntered event, and moves the pin over moveTime to the dough or pizza under the given
 * position, or to inactivePosition when nothing is hit. While the camera is cached, each
 * StepUpdate puts the pin on the point the camera centre looks at and rolls dough while left click
 * is held. Trigger(false) clears the camera, which stops StepUpdate, and sends the pin back.
 * InitFromProvider must have supplied a RollingPin before Trigger is called.
 */
using System;
using UnityEngine;

using Pizza;

namespace Pizza.Decoration
{
    public class PizzaDecorationRollingPinComponent : MonoBehaviour, IPizzaDecorationInputSystemComponent
    {
        [SerializeField]
        float rollingPinHeightOffset = 0.25f;

        [SerializeField]
        float moveTime = 1.25f;

        [SerializeField]
        Transform inactivePosition;

        RollingPin rollingPin = default;

        public event Action<bool> Triggered;
        public static event Action FlowEntered;

        public bool IsTriggered { get; private set; }

        public bool CanUpdate {
            get
            {
                return rollingPin != default && rollingPin.CanRoll;
            }
        }

        Camera mainCamera;

        /// <summary>
        /// Only RollingPin providers are taken; any other provider, or null, keeps the previous
        /// pin.
        /// </summary>
        public void InitFromProvider(IPizzaDecorationInputProvider provider)
        {
            if (provider != null)
            {
                var rollingPin = provider as RollingPin;
                if (rollingPin != null)
                {
                    this.rollingPin = rollingPin;
                }
            }
        }
        public bool IsValidForSystemType(PizzaDecorationInputSystemType systemType)
        {
            return systemType == PizzaDecorationInputSystemType.RollingPin;
        }
        public void Kill()
        {
        }
        /// <summary>
        /// Always returns 0. Dough is tested first, so rolling happens only on dough, while a hit
        /// on a pizza base only moves the pin to follow the view. Hits count up to 100 units away.
        /// </summary>
        public float StepUpdate(IPizzaDecorationInputProvider provider)
        {
            if (mainCamera == null)
            {
                return 0;
            }

            var cameraView = mainCamera.transform.position;
            var cameraDirection = mainCamera.transform.forward;
            var maxDistance = 100;
            var layerMask = LayerMask.GetMask("Ingredient");

            if (RaycastHelpers.TryHitFromPosition(cameraView, cameraDirection, maxDistance, layerMask, null, out PizzaDough pizzaHit,
                    out var hitpoint, true, true))
            {
                // The pin is placed rollingPinHeightOffset above the hit point, 0.25 by default.
                rollingPin.transform.position = hitpoint + new Vector3(0, rollingPinHeightOffset, 0);

                if (rollingPin.CanRoll && Game.Input.LeftClick.GetButton(true, "DLC_Pizza_rolling_pin_use"))
                {
                    // A move time of 0 is passed here, unlike the moveTime used in Trigger.
                    rollingPin.MoveToPosition(hitpoint + new Vector3(0, rollingPinHeightOffset, 0), 0);
                    rollingPin.RollPizzaDough(pizzaHit);
                }
            }
            else if (RaycastHelpers.TryHitFromPosition(cameraView, cameraDirection, maxDistance, layerMask, null, out PizzaBase pizza, out hitpoint, true, true))
            {
                rollingPin.transform.position = hitpoint + new Vector3(0, rollingPinHeightOffset, 0);
            }

            return 0;
        }

        /// <summary>
        /// The raycast starts at the given position but follows the camera's forward direction.
        /// </summary>
        public void Trigger(bool active, Vector3 position)
        {
            var targetPosition = inactivePosition.position;

            if (active)
            {
                mainCamera = Camera.main;

                if (RaycastHelpers.TryHitFromPosition(position, Camera.main.transform.forward, 100, LayerMask.GetMask("Ingredient"), null, out PizzaDough pizzaHit, out var hitpoint, true, true))
                {
                    targetPosition = hitpoint + new Vector3(0, rollingPinHeightOffset, 0);
                }
                else if (RaycastHelpers.TryHitFromPosition(position, Camera.main.transform.forward, 100, LayerMask.GetMask("Ingredient"), null, out PizzaBase pizza, out hitpoint, true, true))
                {
                    targetPosition = hitpoint + new Vector3(0, rollingPinHeightOffset, 0);
                }

                FlowEntered?.Invoke();
            }
            else
            {
                mainCamera = null;
            }

            // IsTriggered is set only when MoveToPosition invokes the callback, while Triggered is
            // raised right away.
            rollingPin.MoveToPosition(targetPosition, moveTime, () => IsTriggered = active);
            Triggered?.Invoke(active);
        }
    }
}
