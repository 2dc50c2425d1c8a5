/*
 * Selectable entry in an ingredient filter, filled from a product group with its icon, a
 * "product_" plus ID name key, and the group ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class IngredientFilterElement : Selectable
{
	public AutoLocalizedTextMeshProUGUI IngredientName => ingredientName;
	public Toggle SelectionToggle => selectionToggle;
	public int IngredientID => ingredientID;
	
	[SerializeField] private Toggle selectionToggle;
	[SerializeField] private Image ingredientImage;
	[SerializeField] private AutoLocalizedTextMeshProUGUI ingredientName;
	/// <summary>
	/// Stays -1 until SetData has been called.
	/// </summary>
	private int ingredientID = -1;
	
	public void SetData(ProductGroup productGroup)
	{
		ingredientImage.sprite = productGroup.icon;
		ingredientName.text = "product_" + productGroup.id;
		ingredientID = productGroup.id;
	}

}
