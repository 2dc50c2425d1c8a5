/*
 * Switches an oven on and off from the state of its temperature knob, timer and door. Knob mode
 * changes, the timer's end and door open or close events all call TryActivate, which turns the
 * oven on only while the door is shut or unassigned, the timer has time left and the knob mode is
 * nonzero. Turning on starts the fan sound and the timer and lights the emission colour; turning
 * off fades the sound and darkens it. Clicking either control records it as the last active one
 * and hides the phone.
 */
using Baking;
using Baking.GUI.PhoneUI;
using CS;
using CS.GUI;
using DarkTonic.MasterAudio;
using System;
using UnityEngine;
using LanleTix;

namespace Baking
{
    public class BakingOvenController : MonoBehaviour, IHeater, IThermalArea
    {
        [SerializeField]
        private BakingOvenTimerInteractable timerInteractable;
        [SerializeField]
        private BakingOvenTemperatureInteractable temperatureInteractable;
        [SerializeField]
        private Door door;
        [SerializeField]
        private Renderer ovenRenderer;

        [SerializeField]
        private Transform hoverSnapPosition;

        [Header("SaveData")]
        [SerializeField]
        private int saveID;

        /// <summary>
        /// Result of the last Activate call; lets an on-request while already on skip restarting
        /// the sound and timer.
        /// </summary>
        private bool isOn;

        public event Action<bool> OnHeat;

        //IHeater

        public float Heat => HasProperHeatingState() ?
            temperatureInteractable?.SwitchComponent?.ModeValue ?? 0 :
            0;

        /// <summary>
        /// Same as Heat: a knob mode of 180 with the door shut and time left gives 180, and any
        /// failed condition gives 0.
        /// </summary>
        public float Temperature => Heat;

        private SoundGroupVariation variation;

        public BakingOvenTimerInteractable TimerInteractable => timerInteractable;
        public BakingOvenTemperatureInteractable TemperatureInteractable => temperatureInteractable;
        public IBakingOvenInteractable LastActiveOvenInteractable { get; private set; }
        /// <summary>
        /// While true, TryActivate returns at once and the oven keeps its current state whatever
        /// the knob, timer or door do.
        /// </summary>
        public bool ActivaionIsLocked { get; set; }

        public void TryActivate()
        {
            if (ActivaionIsLocked)
                return;

            if (HasProperHeatingState())
            {
                Activate(true);
            }
            else
            {
                Activate(false);
            }
        }

        /// <summary>
        /// An open door (checked only when one is assigned) or a timer at exactly 0 fails first,
        /// then a knob mode of 0 fails; anything else passes.
        /// </summary>
        public bool HasProperHeatingState()
        {
            if ((door != null && door.IsDoorOpened) || timerInteractable.RemainingTime == 0)
                return false;
            if (temperatureInteractable.SwitchComponent.ModeValue == 0f)
                return false;

            return true;
        }

        /// <summary>
        /// With two controls this just toggles; any input other than the temperature knob, null
        /// included, yields the knob. GetPreviousInteractable maps the same way.
        /// </summary>
        public IBakingOvenInteractable GetNextInteractable(IBakingOvenInteractable currentInteractable)
        {
            if (currentInteractable == temperatureInteractable)
                return timerInteractable;
            else return temperatureInteractable;
        }

        public IBakingOvenInteractable GetPreviousInteractable(IBakingOvenInteractable currentInteractable)
        {
            if (currentInteractable == temperatureInteractable)
                return timerInteractable;
            else return temperatureInteractable;
        }

        public void ShowHover()
        {
            GUIKitchen.Me.hoverWindow.Show(this, hoverSnapPosition);
        }

        public void HideHover()
        {
            GUIKitchen.Me.hoverWindow.Hide();
        }

        protected virtual void Awake()
        {
            temperatureInteractable.SwitchComponent.OnModeChange += modeValue => TryActivate();
            timerInteractable.OnEnd += TryActivate;
            temperatureInteractable.LeftClicked += HandleOnTemperatureInteractableClicked;
            timerInteractable.LeftClicked += HandleOnTimerInteractableClicked;
            door.OnDoorOpen += TryActivate;
            door.OnDoorClose += TryActivate;

            // Sets the initial on state and glow before any event has fired.
            TryActivate();
        }

        protected virtual void OnDestroy()
        {
            timerInteractable.OnEnd -= TryActivate;
            temperatureInteractable.LeftClicked -= HandleOnTemperatureInteractableClicked;
            timerInteractable.LeftClicked -= HandleOnTimerInteractableClicked;
            door.OnDoorOpen -= TryActivate;
            door.OnDoorClose -= TryActivate;
        }

        private void Activate(bool setActive)
        {
            // Renderer.material returns this renderer's own instance, so the emission change
            // touches only this oven.
            var newMaterial = ovenRenderer.material;

            if (setActive && !isOn)
            {
                // A sound still playing, for example mid fade-out after a recent switch-off, is
                // faded back to full volume over 1 second rather than started a second time.
                if (variation != null && variation.IsPlaying)
                {
                    variation.FadeToVolume(1f, 1f);
                }
                else
                {
                    var playResult = MasterAudio.PlaySound3DAtTransform("OvenFan", transform, 1f, null, 0f);
                    variation = playResult?.ActingVariation;
                }

                timerInteractable?.StartCounting();
                newMaterial.SetColor("_EmissionColor", Color.white);
            }
            else if (!setActive)
            {
                // Off requests repeat this work even when the oven is already off.
                if (variation != null)
                {
                    variation.FadeOutNow();
                }

                newMaterial.SetColor("_EmissionColor", Color.black);
            }

            ovenRenderer.material = newMaterial;
            isOn = setActive;
        }

        private void HandleOnTemperatureInteractableClicked()
        {
            LastActiveOvenInteractable = temperatureInteractable;
            HandlePhoneInteraction();
        }

        private void HandleOnTimerInteractableClicked()
        {
            LastActiveOvenInteractable = timerInteractable;
            HandlePhoneInteraction();
        }

        private void HandlePhoneInteraction()
        {
            if (PhoneController.Me.IsNotNull())
                PhoneController.Me.AnimateAnyToHidden();
        }
    }
}
