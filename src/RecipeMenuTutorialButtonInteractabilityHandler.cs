/*
 * Controls one recipe entry in the tutorial recipe menu. It toggles the entry's add and remove
 * buttons, its enabled and disabled text and its selection button, and shows a hover border only
 * while the add button is interactable. SetButtonInteractability fully unlocks the entry
 * registered as GUIRecipeMenuAvailableRecipes.ButtonInteractabilityHandler when the caller asks to
 * exclude it, and otherwise applies the requested value while marking interaction as limited. The
 * tutorial highlight has keyboard and gamepad variants; the controller-changed event, subscribed
 * in Start and removed in OnDestroy, switches between them unless interaction is limited.
 */
using CS.GUI.RecipeMenu;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RecipeMenuTutorialButtonInteractabilityHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    #region Private Fields

    [SerializeField]
    private Image border;
    [SerializeField]
    private Button removeButton;
    [SerializeField]
    private Button addButton;
    [SerializeField]
    private AutoLocalizedTextMeshProUGUI textDisabledColour;
    [SerializeField]
    private AutoLocalizedTextMeshProUGUI textEnabledColour;
    [SerializeField]
    private RecipeMenuSelectionButton selectionButton;
    [SerializeField]
    private GameObject tutorialHighlightKeyboard;
    [SerializeField]
    private GameObject tutorialHighlightGamepad;

	#endregion // Private Fields

	#region Pointers

	public void OnPointerEnter(PointerEventData eventData)
    {
        // Locked entries get no hover feedback, because the border appears only while the add
        // button accepts clicks.
        if (addButton.interactable)
            border.enabled = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        border.enabled = false;
    }

    private void OnEnable()
    {
        // Clears any border left over from before the object was disabled.
        border.enabled = false;
    }
	#endregion // Pointers

	#region Highlight Controls

	private void Start()
	{
		Game.Input.OnControllerChanged += OnControllerChanged;
	}

	private void OnDestroy()
	{
		Game.Input.OnControllerChanged -= OnControllerChanged;
	}

	private void OnControllerChanged(ControllerType type)
	{
		// Limited entries keep their highlight off. Otherwise the highlight shows only while a
		// tutorial controller exists and is active; a missing controller counts as false.
		if(!selectionButton.IsInteractionLimited)
			SetProperTutorialHighlight(LanleTix.TemporalSingleton<PizzaTutorialController>.Me?.Active ?? false);
	}

	#endregion // Highlight Controls

	#region Button Interactability

	public void SetButtonInteractability(bool desiredValue, bool excludeFirstActive)
    {
        // Only the registered entry is exempted: add is enabled, remove is disabled and its
        // tutorial highlight stays on.
        if (excludeFirstActive && CS.GUI.RecipeMenu.GUIRecipeMenuAvailableRecipes.ButtonInteractabilityHandler == this)
        {
            selectionButton.IsInteractionLimited = false;

            addButton.interactable = true;
            removeButton.interactable = false;
            textEnabledColour.gameObject.SetActive(true);
            textDisabledColour.gameObject.SetActive(false);
            selectionButton.IsInteractable = true;
            SetProperTutorialHighlight(true);

            return;
        }

        // Every other entry loses its highlight and has both buttons set to desiredValue.
        selectionButton.IsInteractionLimited = true;
        SetProperTutorialHighlight(false);

        addButton.interactable = desiredValue;
        removeButton.interactable = desiredValue;
        textEnabledColour.gameObject.SetActive(desiredValue);
        textDisabledColour.gameObject.SetActive(!desiredValue);
        selectionButton.IsInteractable = desiredValue;
    }

    private void SetProperTutorialHighlight(bool desiredValue)
	{
		// The variant for the current input device gets desiredValue and the other is always
		// turned off, so at most one is shown.
		if (Game.Input.JoystickControl)
		{
			tutorialHighlightKeyboard.SetActive(false);
			tutorialHighlightGamepad.SetActive(desiredValue);
		}
		else
		{
			tutorialHighlightKeyboard.SetActive(desiredValue);
			tutorialHighlightGamepad.SetActive(false);
		}
	}

	#endregion // Button Interactability
}
