/*
 * Task setup step that sets the menu creation view's add-to-menu buttons to desiredValue, passing
 * excludeFirstActive through, then tells the view its selectable recipes changed.
 */
using UnityEngine;
using CS;

public class SetAddingRecipesToMenuInteractability : MonoBehaviour, CS.CookingSchool.ICookSchoolTaskSetupElement
{
	public bool desiredValue;
	public bool excludeFirstActive;

	public void Apply()
	{
		CS.GUI.GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView.SetInteractabilityOfAddingToMenuButtons(desiredValue, excludeFirstActive);
		CS.GUI.GUIKitchen.Me.BasicCustomMenu.GUIRecipeMenuCreationView.OnSelectableRecipesChanged();
	}
}
