/*
 * Ingredient panel that fills the base icon and label, then shows a quantity label, unless it is
 * set to hide that label outside sandbox mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TMPro;

[AddComponentMenu("Ingredient Info With Quantity")]
public class IngredientPanelWithQuantity : IngredientPanelSimple
{
	[SerializeField] QuantityLabelUI quantityLabel;
	
	[SerializeField] bool shouldDisableQuantity;
	
	public override void SetData(IngredientUIData ingredientData)
	{
		base.SetData(ingredientData);
		
		// With shouldDisableQuantity set, the label is hidden and not filled in any non-sandbox
		// mode, while sandbox mode still shows it.
		if (shouldDisableQuantity && !GameManager.Me.IsSandboxMode)
		{
			if (quantityLabel.gameObject.activeSelf)
				quantityLabel.gameObject.SetActive(false);
			
			return;
		}
		
		if (quantityLabel != null)
		{
			// Turns the label back on, since an earlier call may have hidden it.
			if (!quantityLabel.gameObject.activeSelf)
				quantityLabel.gameObject.SetActive(true);
			
			quantityLabel.SetData(ingredientData.Quantity, ingredientData.QuantityType, ingredientData.PieceCount);
		}
	}
}
