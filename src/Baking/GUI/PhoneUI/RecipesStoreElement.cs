/*
 * Store variant of a recipe row that fills the usual recipe fields and also shows the given price
 * as plain text.
 */
using TMPro;
using UnityEngine;

namespace Baking.GUI.PhoneUI
{
	public class RecipesStoreElement : RecipesListElement
	{
		[SerializeField] private TextMeshProUGUI priceText;

		public void SetData(CakeRecipe cakeRecipe, int price)
		{
			base.SetData(cakeRecipe);
			priceText.text = price.ToString();
		}
	}
}
