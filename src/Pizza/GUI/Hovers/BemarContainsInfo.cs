/*
 * Fills a hover panel with what a held Bemar contains: the background, the info block, the name,
 * the icon and the current and maximum quantity. ShowBemar is the only entry point. It first
 * switches between the "no Bemar" and "Bemar inside" objects, then between the empty and filled
 * variants, and then fills in either the sauce branch or the product branch. A sauce takes
 * priority over a product, and the sauce branch returns before the product branch is reached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI.Hovers
{
	public class BemarContainsInfo : MonoBehaviour
	{
		[SerializeField] private AutoLocalizedTextMeshProUGUI bemarNoContainsText;
		[SerializeField] private AutoLocalizedTextMeshProUGUI bemarContainsText;
		
		[SerializeField] private Image bemarNoContainsIcon;
		[SerializeField] private Image bemarContainsIcon;

		[SerializeField] private TMPro.TMP_Text bemarCurrentQuantityText;
		[SerializeField] private TMPro.TMP_Text bemarMaxQuantityText;
		
		[SerializeField] private GameObject bemarQuantityParent;
		[SerializeField] private GameObject bemarSeparatorToQuantity;

		[SerializeField] private GameObject noBemarBackground;
		[SerializeField] private GameObject bemarInsideBackground;

		[SerializeField] private GameObject noBemarInfo;
		[SerializeField] private GameObject bemarInsideInfo;
		[SerializeField] private GameObject bemarInsideFillingInfo;

		[SerializeField] private CustomColoredProduct customIcon;

		/// <summary>
		/// Injects infromation about contains of specified Bemar to Hover.
		/// If provided Bemar is null - Ingredients list information is disabled and Bemar hover background is enabled, with "No Bemar" text.
		/// </summary>
		/// <param name="bemarBase">Bemar to inject information about</param>
		public void ShowBemar(BemarBase bemarBase)
		{
			// A null argument means nothing is held, and the early return below leaves the
			// filled-state texts and icons as they were.
			bool isBemarInHand = bemarBase != null;

			noBemarBackground.SetActive(!isBemarInHand);
			bemarInsideBackground.SetActive(isBemarInHand);

			noBemarInfo.SetActive(!isBemarInHand);
			bemarInsideInfo.SetActive(isBemarInHand);
			bemarInsideFillingInfo.SetActive(isBemarInHand);

			if (!isBemarInHand) return;
			
			// The Bemar counts as filled when sauce stats exist, even if IsEmpty says otherwise,
			// so a sauce always shows the quantity row.
			bool isNotEmpty = bemarBase.BemarContains.PizzaSauceStats != null 
			                  || !bemarBase.BemarContains.IsEmpty;

			bemarNoContainsText.gameObject.SetActive(!isNotEmpty);
			bemarNoContainsIcon.gameObject.SetActive(!isNotEmpty);
				
			bemarContainsText.gameObject.SetActive(isNotEmpty);
			bemarContainsIcon.gameObject.SetActive(isNotEmpty);

			// The custom icon is hidden by default, and only the unknown-sauce case below turns it
			// back on.
			customIcon.SetActive(false);
			
			bemarQuantityParent.SetActive(isNotEmpty);
			bemarSeparatorToQuantity.SetActive(isNotEmpty);

			if (bemarBase.BemarContains.PizzaSauceStats != null)
			{
				var sauceRecipe = Game.Services.GetService<PizzaService>().RecipesManager.GetRecipe(PizzaRecipeType.SauceRecipe, bemarBase.BemarContains.PizzaSauceStats.RecipeID);

				// A known sauce recipe shows its own icon; otherwise the colored custom icon is
				// shown instead, tinted with the sauce color.
				if (sauceRecipe != null)
				{
					customIcon.SetActive(false, true);
					bemarContainsIcon.sprite = sauceRecipe.RecipeIcon;
				}
				else
				{
					customIcon.SetActive(true, true);
					customIcon.SetColor(bemarBase.BemarContains.PizzaSauceStats.GetColor());
				}
				bemarContainsText.text = bemarBase.BemarContains.PizzaSauceStats.LocalizationKey;
				// Both quantities come from gram weights, and the second is the most this content
				// can reach, so the panel reads as current out of maximum.
				bemarCurrentQuantityText.text = PresentationUtils.GetProductCountString(bemarBase.BemarContains.CurrentGramsWeight, true, false, "", true);
				bemarMaxQuantityText.text = PresentationUtils.GetProductCountString(bemarBase.BemarContains.CurrentContainsMaximumGramsWeight, true, false, "", true);
				return;
			}

			if (!bemarBase.BemarContains.IsEmpty)
			{
				// The name is a localization key built from the ID to create, while the icon
				// lookup below uses CurrentContainsID.
				bemarContainsText.text = "product_" + bemarBase.BemarContains.CurrentContainsIDToCreate;
				var productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(bemarBase.BemarContains.CurrentContainsID);

				// If no product group is found, the name still changes, but the icon and quantity
				// texts keep whatever a previous call left there.
				if (productGroup != null)
				{
					bemarContainsIcon.sprite = productGroup.icon;
					bemarCurrentQuantityText.text =
						PresentationUtils.GetProductCountString(productGroup, bemarBase.BemarContains.CurrentGramsWeight, "", true);
					bemarMaxQuantityText.text =
						PresentationUtils.GetProductCountString(productGroup, bemarBase.BemarContains.CurrentContainsMaximumGramsWeight, "", true);
				}
			}
		}
	}
}
