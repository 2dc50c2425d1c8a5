/*
 * Fills one tooltip row. It sets and tints the icon when one is assigned, and shows the name after
 * passing it through Localization.Get.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pizza
{
	public class GUIPizzaCustomMenuButtonIngredientCell : MonoBehaviour
	{
		[SerializeField] private Image icon;
		[SerializeField] private AutoLocalizedTextMeshProUGUI displayedName;

		public void SetData(Sprite desiredIcon, string desiredName, Color desiredColor)
		{
			if (!ReferenceEquals(icon, null))
			{
				icon.sprite = desiredIcon;
				icon.color = desiredColor;
			}

			displayedName.text = Localization.Get(desiredName);
		}
	}
}
