/*
 * Tutorial finish condition that is met once the kitchen's basic custom menu raises ButtonClicked
 * while this component is enabled. The click also clears every tutorial highlight.
 */
using CS.CookingSchool;
using CS.GUI;
using UnityEngine;
using LanleTix;

namespace RecipeMenu
{
	public class AwaitClickOnTarget : MonoBehaviour, ICookSchoolTaskFinishCondition
	{
		private GUIMenuSelection CustomMenu => GUIKitchen.Me.BasicCustomMenu;

		private bool wasClicked;

		private void OnEnable()
		{
			if (CustomMenu.IsNotNull())
			{
				// Removing the handler before adding it keeps a repeated enable from subscribing
				// it twice.
				CustomMenu.ButtonClicked -= OnClick;
				CustomMenu.ButtonClicked += OnClick;
			}
			else
			{
				Debug.LogError("Couldnt get GUIMenuSelection instance");
			}
		}

		private void OnDisable()
		{
			if (CustomMenu.IsNotNull())
			{
				CustomMenu.ButtonClicked -= OnClick;
			}
			else
			{
				Debug.LogError("Couldnt get GUIMenuSelection instance");
			}
		}

		public bool Check() => wasClicked;

		// on click
		public void OnClick()
		{
			wasClicked = true;
			TemporalSingleton<UITutorialHighlightController>.Me.ClearAllHighlights();
		}
	}
}
