/*
 * Reads one Rewired axis action either as a value or as a button that counts as pressed past a
 * 0.85 dead zone in the chosen direction. Press and release are found by comparing this frame's
 * raw value with the previous frame's. Every query can also show the action's input hint with its
 * current state. GetAxis can scale by the kitchen mouse sensitivity, and both value getters apply
 * SetAxisReversal.
 */
using UnityEngine;
using Rewired;
using CS.GUI;

public class InputAxis
{
    public string InputActionName { get; }
    /// <summary>
    /// A button needs more than 0.85 deflection; exactly 0.85 does not count.
    /// </summary>
    public const float ButtonDeadZone = 0.85f;

    protected bool useMouseSensitivity = false;
    protected bool isInverted = false;

    protected Rewired.Player PlayerInput => Game.Input.PlayerInput;
    protected InputIconsManager Icons => Game.Input.Icons;
    protected IKitchenInputService KitchenInput => Game.KitchenServices.KitchenInput;

    public InputAxis(string inputAction, bool affectedByMouseSensivity = false)
    {
        InputActionName = inputAction;
        useMouseSensitivity = affectedByMouseSensivity;
    }


    /// <summary>
    /// Returns true if the AxisRange given, is triggered.
    /// </summary>
    public bool GetButton(AxisRange axisContribution, bool showLabel = false, string labelLocID = "")
    {
        // Button checks read the raw axis without inversion, so SetAxisReversal does not change
        // which direction counts as pressed.
        float axisValue = PlayerInput.GetAxisRaw(InputActionName);
        bool btnVal = false;

        switch (axisContribution)
        {
            case AxisRange.Positive:
                btnVal = (axisValue > ButtonDeadZone) ? true : false;
                break;
            case AxisRange.Negative:
                btnVal = (axisValue < -ButtonDeadZone) ? true : false;
                break;
            // Full counts either direction, so -0.9 and 0.9 both press.
            case AxisRange.Full:
                btnVal = (Mathf.Abs(axisValue) > ButtonDeadZone) ? true : false;
                break;
        }

        if (showLabel)
        {
            Icons.ShowUIForAction(InputActionName, labelLocID, btnVal, axisContribution);
        }

        return btnVal;
    }


    public bool GetButtonDown(AxisRange axisContribution, bool showLabel = false, string labelLocID = "")
    {
        bool wasPressed = false;

        float axisValue = PlayerInput.GetAxisRaw(InputActionName);
        float prevVal = PlayerInput.GetAxisRawPrev(InputActionName);

        switch (axisContribution)
        {
            case AxisRange.Positive:
                // Pressed only on the frame the value crosses the dead zone: a previous 0.5 and a
                // current 0.9 is a press, while 0.9 on both frames is not.
                wasPressed = (axisValue > ButtonDeadZone && prevVal <= ButtonDeadZone) ? true : false;
                break;
            case AxisRange.Negative:
                // Mirror of Positive: a previous -0.5 and a current -0.9 is a press.
                wasPressed = (axisValue < -ButtonDeadZone && prevVal >= -ButtonDeadZone) ? true : false;
                break;
            case AxisRange.Full:
                wasPressed = (Mathf.Abs(axisValue) > ButtonDeadZone && Mathf.Abs(prevVal) <= ButtonDeadZone) ? true : false;
                break;
        }

        if (showLabel)
        {
            Icons.ShowUIForAction(InputActionName, labelLocID, wasPressed, axisContribution);
        }

        return wasPressed;
    }


    public bool GetButtonUp(AxisRange axisContribution, bool showLabel = false, string labelLocID = "")
    {
        bool wasReleased = false;

        float axisValue = PlayerInput.GetAxisRaw(InputActionName);
        float prevVal = PlayerInput.GetAxisRawPrev(InputActionName);

        switch (axisContribution)
        {
            case AxisRange.Positive:
                // Released on the frame the value drops back to the dead zone or below after being
                // past it, for example 0.9 then 0.6.
                wasReleased = (axisValue <= ButtonDeadZone && prevVal > ButtonDeadZone) ? true : false;
                break;
            case AxisRange.Negative:
                wasReleased = (axisValue >= -ButtonDeadZone && prevVal < -ButtonDeadZone) ? true : false;
                break;
            case AxisRange.Full:
                wasReleased = (Mathf.Abs(axisValue) <= ButtonDeadZone && Mathf.Abs(prevVal) > ButtonDeadZone) ? true : false;
                break;
        }

        if (showLabel)
        {
            Icons.ShowUIForAction(InputActionName, labelLocID, wasReleased, axisContribution);
        }

        return wasReleased;
    }


    /// <summary>
    /// Value of the axis.
    /// </summary>
    public float GetAxis(bool showLabel = false, string labelLocID = "")
    {
        float value = PlayerInput.GetAxis(InputActionName);
        // Sensitivity is applied before inversion, so with a sensitivity of 2 and inversion on, an
        // input of 0.3 returns -0.6.
        float valueMod = useMouseSensitivity ? value * KitchenInput.mouseSensitivity : value;

        if (showLabel)
        {
            // The hint shows as active whenever the scaled value is non-zero.
            Icons.ShowUIForAction(InputActionName, labelLocID, valueMod != 0f, AxisRange.Full);
        }

        return isInverted ? -valueMod : valueMod;
    }


    /// <summary>
    /// Value of the axis.
    /// </summary>
    public float GetAxisRaw(bool showLabel = false, string labelLocID = "")
    {
        float value = PlayerInput.GetAxisRaw(InputActionName);

        if (showLabel)
        {
            Icons.ShowUIForAction(InputActionName, labelLocID, value != 0f, AxisRange.Full);
        }

        return isInverted ? -value : value;
    }


    /// <summary>
    /// Set axis reversal
    /// </summary>
    public void SetAxisReversal(bool inverted)
    {
        isInverted = inverted;
    }

    public void ShowUIHint(AxisRange axis, string labelLocID)
    {
        // The inner call passes showLabel as false, so the hint is shown once, with the held state
        // for the given range.
        Icons.ShowUIForAction(InputActionName, labelLocID, GetButton(axis, false), axis);
    }
}
