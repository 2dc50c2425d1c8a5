/*
 * Reports pointer hover over this UI element to the recipe menu hints controller: entering starts
 * focus, and leaving or disabling the object ends it. The controller is fetched from the shared
 * hints singleton and cached once the cast succeeds. The gamepad hook does nothing here.
 */
using CS.GUI;
using CS.GUI.RecipeMenu;
using UnityEngine;
using UnityEngine.EventSystems;

public class RecipeMenuPrioritizedInputHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IRecipeMenuHintsHandler
{
	#region Private Fields

	private GUIRecipeMenuHintsController hintsHandler;
	
	#endregion // Private Fields

	#region Properties

	/// <summary>
	/// The result is null when the singleton is missing or is not a GUIRecipeMenuHintsController,
	/// and the lookup is retried on the next access.
	/// </summary>
	private GUIRecipeMenuHintsController HintsHandler => hintsHandler ?? (hintsHandler = GUICustomMenuHintsControllerBase.Me as GUIRecipeMenuHintsController);

	#endregion // Properties

	#region OnDisable

	private void OnDisable()
	{
		// Ending focus here means a disabled object does not stay registered as focused.
		OnFocusEnded();
	}

	#endregion // OnDisable

	#region IRecipeMenuHintsHandler

	public void OnFocus()
	{
		HintsHandler.OnFocused(this, true);
	}

	public void OnFocusEnded()
	{
		HintsHandler.OnFocusEnded(this);
	}

	public void HandleGamepad(GUIInputTutorial customPrefab, GameObject customParent)
	{
	}

	#endregion // IRecipeMenuHintsHandler

	#region Pointers

	public void OnPointerEnter(PointerEventData eventData)
	{
		OnFocus();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		OnFocusEnded();
	}

	#endregion // Pointers
}
