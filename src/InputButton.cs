/*
 * Wraps one Rewired button action. Each query returns Rewired's held, pressed or released state,
 * and when showLabel is set it also shows the action's input hint with that state.
 */
using UnityEngine;
using Rewired;
using CS.GUI;

public class InputButton
{
    public string ActionName { get; }

    protected Rewired.Player PlayerInput => Game.Input.PlayerInput;
    protected InputIconsManager Icons => Game.Input.Icons;

    public InputButton(string actionName)
    {
        ActionName = actionName;
    }


    public bool GetButton(bool showLabel = false, string labelLocID = "")
    {
        bool isPressed = PlayerInput.GetButton(ActionName);

        if (showLabel)
        {
            Icons.ShowUIForAction(ActionName, labelLocID, isPressed);
        }

        return isPressed;
    }


    public bool GetButtonDown(bool showLabel = false, string labelLocID = "")
    {
        bool wasPressed = PlayerInput.GetButtonDown(ActionName);

        if (showLabel)
        {
            Icons.ShowUIForAction(ActionName, labelLocID, wasPressed);  
        }

        return wasPressed;
    }


    public bool GetButtonUp(bool showLabel = false, string labelLocID = "")
    {
        bool wasReleased = PlayerInput.GetButtonUp(ActionName);

        if (showLabel)
        {
            
            Icons.ShowUIForAction(ActionName, labelLocID, wasReleased);
        }

        return wasReleased;
    }


    public bool GetButtonTimedPressDown(bool showLabel = false, string labelLocID = "", float time = 0.5f)
    {
        bool isPressed = PlayerInput.GetButton(ActionName);

        // A zero hold time falls back to a plain press-down check, label included.
        if (Mathf.Approximately(time, 0f))
        { 
            return GetButtonDown(showLabel, labelLocID);
        }

        // The label shows whether the button is held now, while the return value is Rewired's
        // timed press-down for the given hold time.
        if (showLabel)
        {
            Icons.ShowUIForAction(ActionName, labelLocID, isPressed);
        }

        return PlayerInput.GetButtonTimedPressDown(ActionName, time);
    }

    /// <summary>
    /// Shows the hint with the current held state without reporting anything back.
    /// </summary>
    public void ShowUIHint(string labelLocID)
    {
        bool isPressed = PlayerInput.GetButton(ActionName);
        Icons.ShowUIForAction(ActionName, labelLocID, isPressed);
    }
}
