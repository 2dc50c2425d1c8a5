/*
 * Fills a pinned recipe info row. The description label always receives the text. The name label
 * is hidden when the name is null or empty, and otherwise shown with the name.
 */
using UnityEngine;
using LanleTix;

namespace CS.GUI
{
	public class GUIPinnedRecipeComponentInfo : MonoBehaviour
	{
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI componentNameLabel;

		[SerializeField]
		private AutoLocalizedTextMeshProUGUI componentDescriptionLabel;

		public void SetData(string actionDescription, string componentName = "")
		{
			if (string.IsNullOrEmpty(componentName))
			{
				componentNameLabel.gameObject.SetActiveWithNullCheck(false);
			}
			else
			{
				componentNameLabel.gameObject.SetActiveWithNullCheck(true);
				componentNameLabel.text = componentName;
			}
			componentDescriptionLabel.text = actionDescription;
		}
	}
}
