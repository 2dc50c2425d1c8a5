/*
 * Toggles a game-mode description between two states. In the shrunk state the text is scrollable
 * and masked beside a parameters panel. In the expanded state that panel is hidden and scrolling
 * is off. The button's click listener is swapped on each change, so one press alternates between
 * ExpandDescription and ShrinkDescription, and TriggerClick fires the same press from code. Init
 * subscribes to controller changes on Game.Input, so each Init needs a matching Deinit.
 */
using CS.GUI;
using Rewired;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GUIGameModePropertiesHelper
{
    [SerializeField]
    private ScrollRect descriptionScroll;

    [SerializeField]
    private Image descriptionScrollMask;

    [SerializeField]
    private Image textWrappingShadow;

    [SerializeField]
    private Button toggleDetailsButton;

    [SerializeField]
    private Vector2 defaultPosition;

    [SerializeField]
    private Vector2 offsetWhenFlipped;

    [SerializeField]
    private RectTransform textRectTransform;

    [SerializeField]
    private RectTransform contentRectTransform;

    [SerializeField]
    private GUIStaticInputTutorial detailsHint;

    private GameObject parametersParent;

    private RectTransform toggleButtonRect;

    private const string HINT_LOC_ID_SHOW_MORE = "dlc_pizza_display_ingredients_tooltip_enable";
    private const string HINT_LOC_ID_SHOW_LESS = "dlc_pizza_display_ingredients_tooltip_disable";

    /// <summary>
    /// Looks up the button's RectTransform on first use and reuses it afterwards.
    /// </summary>
    private RectTransform ToggleButtonRect => 
        toggleButtonRect != null ? toggleButtonRect : toggleButtonRect = toggleDetailsButton.GetComponent<RectTransform>();

    public void Init()
    {
        Game.Input.OnControllerChanged += OnControllerChanged;

        // Clearing the listeners first means repeated Init calls still leave only
        // ExpandDescription attached.
        toggleDetailsButton.onClick.RemoveAllListeners();
        toggleDetailsButton.onClick.AddListener(ExpandDescription);
    }

    public void Deinit()
    {
        Game.Input.OnControllerChanged -= OnControllerChanged;
    }

    private void OnControllerChanged(ControllerType newController)
    {
        // The hint is visible only while a joystick is the active controller.
        detailsHint.gameObject.SetActive(newController == ControllerType.Joystick);
    }
    
    public void TriggerClick()
    {
        toggleDetailsButton.onClick.Invoke();
    }

    /// <summary>
    /// Each new parent resets the view to the shrunk state.
    /// </summary>
    public void UpdateParametersParent(GameObject parametersDesiredParent)
    {
        parametersParent = parametersDesiredParent;
        ShrinkDescription();
    }

    private void SetDescriptionState(bool shouldExpandDetails)
    {
        if (parametersParent == null)
        {
        //If we have no parent component, we should fallback to
        //shrink state and remove button die to lack of parameters component with scrollrect
            ToggleButtonRect.gameObject.SetActive(false);
            detailsHint?.gameObject.SetActive(false);
            SetComponentsState(false);
            ToggleTargetRotation(toggleButtonRect, false);
            return;
        }

        ToggleTargetRotation(ToggleButtonRect, shouldExpandDetails);
        ToggleButtonRect.gameObject.SetActive(true);
        detailsHint?.gameObject.SetActive(true);

        // When expanded, the parameters panel is hidden and the scroll, mask and shadow are turned
        // off, so the description is shown unmasked.
        parametersParent.SetActive(!shouldExpandDetails);
        SetComponentsState(!shouldExpandDetails);
        // When expanded, the button keeps its x plus offsetWhenFlipped.x and drops below the text
        // by the text's height. For example, a height of 120 with an offset y of -10 gives y =
        // -130. When shrunk, the button returns to defaultPosition.
        ToggleButtonRect.anchoredPosition = shouldExpandDetails 
            ? new Vector2(ToggleButtonRect.anchoredPosition.x + offsetWhenFlipped.x, -textRectTransform.sizeDelta.y + offsetWhenFlipped.y)        
            : defaultPosition;
    }

    private void SetComponentsState(bool desiredValue)
    {
        // Resetting the content position returns the scroll to its start on every state change.
        contentRectTransform.anchoredPosition = Vector2.zero;
        textWrappingShadow.enabled = desiredValue;       
        descriptionScrollMask.enabled = desiredValue;
        descriptionScroll.enabled = desiredValue;
        // Scrolling on means the shrunk state, so the hint offers to show more; scrolling off
        // means expanded, so it offers to show less. The following line then shows the hint only
        // under joystick control, overriding the activation set earlier in SetDescriptionState.
        detailsHint?.SetLabelLocalizationKey(desiredValue ? HINT_LOC_ID_SHOW_MORE : HINT_LOC_ID_SHOW_LESS);
        detailsHint?.gameObject.SetActive(Game.Input.JoystickControl);
    }

    private void ToggleTargetRotation(Transform target, bool shouldFlip)
    {
        // A 180° turn about the X axis mirrors the button vertically to mark the expanded state.
        var targetRotation = shouldFlip
            ? new Vector2(180f, 0f)
            : new Vector2(0f, 0f);

        target.rotation = Quaternion.Euler(targetRotation);
    }

    public void ShrinkDescription()
    {
        SetDescriptionState(false);
        // Both listeners are removed before ExpandDescription is added, so exactly one listener
        // remains however often this is called.
        toggleDetailsButton.onClick.RemoveListener(ShrinkDescription);
        toggleDetailsButton.onClick.RemoveListener(ExpandDescription);
        toggleDetailsButton.onClick.AddListener(ExpandDescription);
    }

    private void ExpandDescription()
    {
        SetDescriptionState(true);
        // The listener is swapped to ShrinkDescription so the next click reverses this one.
        toggleDetailsButton.onClick.RemoveListener(ExpandDescription);
        toggleDetailsButton.onClick.AddListener(ShrinkDescription);
    }
}
