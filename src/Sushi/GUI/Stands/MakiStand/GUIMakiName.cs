/*
 * Shows the maki type name for an ingredient count and hides itself when the count is null or the
 * configuration has no maki data for that count.
 */
using UnityEngine;

namespace Sushi.GUI.Stands.MakiStand
{
	public class GUIMakiName : MonoBehaviour
	{
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI makiNameText = null;

		public void Set(int? ingredientCount)
		{
			if (ingredientCount != null && Game.Configurations.Sushi.SushiMaki.TryGetMakiDataByProductCount(ingredientCount.Value, out var data))
			{
				makiNameText.text = data.MakiTypeLocId;
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
	}
}
