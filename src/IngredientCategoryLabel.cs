/*
 * Category label whose text is set to the localization ID it is given.
 */
using UnityEngine;

public class IngredientCategoryLabel : MonoBehaviour
{
	[SerializeField] private AutoLocalizedTextMeshProUGUI text;
	
	public void UpdateLocalization(string localizationID)
	{
		text.text = localizationID;
	}
}
