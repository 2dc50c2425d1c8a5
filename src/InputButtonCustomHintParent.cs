/*
 * Button wrapper whose queries also pass a custom hint prefab, a parent object and a spawn order
 * to the hint display. Otherwise it behaves like InputButton, and GetButtonTimedPressDown is
 * inherited unchanged with the plain hint.
 */
using UnityEngine;
using Rewired;
using CS.GUI;

public class InputButtonCustomHintParent : InputButton
{
    public InputButtonCustomHintParent(string actionName) : base(actionName)
    {
    }

    /// <summary>
    /// These overloads add optional parameters. A call through this type with only the first two
    /// arguments resolves to them rather than to the base methods, which are reached only through
    /// an InputButton reference.
    /// </summary>
    public bool GetButton(bool showLabel = false, string labelLocID = "", GUIInputTutorial customPrefab = null, GameObject customParent = null, bool spawnAsLast = false)
    {
        bool isPressed = PlayerInput.GetButton(ActionName);

        if (showLabel)
        {
            Icons.ShowUIForAction(ActionName, labelLocID, isPressed, customPrefab: customPrefab, customParent: customParent, spawnAsLast: spawnAsLast);
        }

        return isPressed;
    }


    public bool GetButtonDown(bool showLabel = false, string labelLocID = "", GUIInputTutorial customPrefab = null, GameObject customParent = null, bool spawnAsLast = false)
    {
        bool wasPressed = PlayerInput.GetButtonDown(ActionName);

        if (showLabel)
        {
            Icons.ShowUIForAction(ActionName, labelLocID, wasPressed, customPrefab: customPrefab, customParent: customParent, spawnAsLast: spawnAsLast);
        }

        return wasPressed;
    }


    public bool GetButtonUp(bool showLabel = false, string labelLocID = "", GUIInputTutorial customPrefab = null, GameObject customParent = null, bool spawnAsLast = false)
    {
        bool wasReleased = PlayerInput.GetButtonUp(ActionName);

        if (showLabel)
        {
            Icons.ShowUIForAction(ActionName, labelLocID, wasReleased, customPrefab: customPrefab, customParent: customParent, spawnAsLast: spawnAsLast);
        }

        return wasReleased;
    }
    
    /// <summary>
    /// Unlike the query methods, this passes no spawnAsLast and leaves that argument unset.
    /// </summary>
    public void ShowUIHint(string labelLocID, GUIInputTutorial customPrefab = null, GameObject customParent = null)
    {
        bool isPressed = PlayerInput.GetButton(ActionName);
        Icons.ShowUIForAction(ActionName, labelLocID, isPressed, customPrefab: customPrefab, customParent: customParent);
    }
}
