/*
 * Fills one numbered step row in the recipe details, showing the number, an optional component
 * name and the step description; a null or empty name hides the name object instead of showing
 * blank text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.Bakedex
{
	public class RecipeComponentInfo : MonoBehaviour
	{
		[SerializeField] private AutoLocalizedText componentName;
		[SerializeField] private AutoLocalizedTextMeshProUGUI componentDescription;
		[SerializeField] private Text number;

        public void SetData(string actionDescription, int componentNumber, string componentName = "")
        {
	        // Concatenating with an empty string converts the number to text.
	        this.number.text = componentNumber + "";
	        if (string.IsNullOrEmpty(componentName))
	        {
		        ComponentNameIsActive(false);
	        }
	        else
	        {
		        this.ComponentNameIsActive(true);
		        this.componentName.text = componentName;
	        }

            componentDescription.text = actionDescription;
		}

        protected void ComponentNameIsActive(bool shouldBeActive)
        {
	        this.componentName.gameObject.SetActive(shouldBeActive);
        }
    }
}
