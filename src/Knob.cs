/*
 * A clickable knob. When it is clicked with empty hands, it raises LeftClicked and runs the
 * context action for its own context data. While it is hovered outside context mode, input turns
 * its ISwitch component one step left or right, or turns it off.
 */
using System;
using UnityEngine;
using CS.SwitchSpace;
using LanleTix;

public class Knob : Clickable
{
    [SerializeField] private ContextObjectData contextObjectData;

    [SerializeField] private string  key_rotateRight =  "DLC_CC_tltp_knobright";
    [SerializeField] private string key_rotateLeft = "DLC_CC_tltp_knobleft";

    private ISwitch switchComponent;

    protected bool CanTrigger
    {
        get { return Player.Me.ActiveMovable == null; }
    }

    public ISwitch SwitchComponent
    {
        get
        {
            // The component is looked up on first use and cached; if no ISwitch is found, the
            // lookup runs again on every access.
            switchComponent = switchComponent ?? GetComponent<ISwitch>();
            return switchComponent;
        }
    }

    public override void OnLeftClick()
    {
        if (!CanTrigger)
        {
            return;
        }
        LeftClicked?.Invoke();
        Singleton<ContextStrategyController>.Me.Execute(contextObjectData, contextObjectData);
    }

    public event Action LeftClicked;

    public void HandleInput()
    {
        // Rotating left uses TimerMinutesUp on both input schemes; rotating right uses
        // TimerSecondsUp on a joystick and SpecialAction otherwise.
        if (Game.Input.JoystickControl)
        {
            if (Game.Input.TimerMinutesUp.GetButtonDown(true, key_rotateLeft))
            {
                SwitchComponent.ChangeMode(true);
            }
            else if (Game.Input.TimerSecondsUp.GetButtonDown(true, key_rotateRight))
            {
                SwitchComponent.ChangeMode(false);
            }
        }
        else
        {
            if (Game.Input.TimerMinutesUp.GetButtonDown(true, key_rotateLeft))
            {
                SwitchComponent.ChangeMode(true);
            }
            else if (Game.Input.SpecialAction.GetButtonDown(true, key_rotateRight))
            {
                SwitchComponent.ChangeMode(false);
            }
        }
    }

    protected virtual void Update()
    {
        // Input is read only while this knob is the hovered object.
        if (Game.KitchenServices.KitchenInput.CurrentHovered != this) return;
        if (!Singleton<ContextStrategyController>.Me.IsCurrentContextMode)
        {
            HandleInput();
            if (Game.Input.WalkRun.GetButtonDown(true, "DLC_CC_UI_ovenreset"))
            {
                SwitchComponent.TurnOff();
            }
        }
    }
}
