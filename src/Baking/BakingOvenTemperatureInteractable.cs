/*
 * Temperature knob of the oven: its current value is the switch mode, each mode change plays a 3D
 * click sound at the knob, hovering shows the shared kitchen hover window anchored to it, and
 * every frame in which it can trigger and is the hovered object it calls the left-click input with
 * the oven UI key.
 */
using CS;
using CS.GUI;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Baking
{
    public class BakingOvenTemperatureInteractable : Knob, IBakingOvenInteractable, IClickable
    {
        [Header("BakingOvenTemperatureInteractable")]
        [SerializeField]
        private string knobRotateSound = "Fryer_Switch_Click";

        public float CurrentValue => SwitchComponent.ModeValue;

        public override void Awake()
        {
            base.Awake();
            SwitchComponent.OnModeChange += modeValue => PlayRotateSoundOnLeftClick();
        }

        protected virtual void OnDestroy()
        {
            SwitchComponent.OnModeChange -= modeValue => PlayRotateSoundOnLeftClick();
        }

        public void SetHighlight(bool active)
        {
            ShowOutline(active);
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            // The range flag is passed as true whatever the caller gives for LookForRange.
            base.OnHover(over, beforeClick, true);

            if (over)
            {
                shouldDisplayOnHover = true;
                sendInfoToHoverWindow();
            }
            else
            {
                shouldDisplayOnHover = false;
                hideHoverWindow();
            }
        }

        protected override void Update()
        {
            base.Update();

            if (CanTrigger && Game.KitchenServices.KitchenInput.CurrentHovered == this)
            {
                Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_UI_setoven");
            }
        }

        protected override void sendInfoToHoverWindow()
        {
            GUIKitchen.Me.hoverWindow.Show(this, transform);
        }

        private void PlayRotateSoundOnLeftClick()
        {
            // An empty sound name set in the inspector mutes the click.
            if (!string.IsNullOrEmpty(knobRotateSound))
                MasterAudio.PlaySound3DAtTransformAndForget(knobRotateSound, transform, 1, null, 0);
        }
    }
}
