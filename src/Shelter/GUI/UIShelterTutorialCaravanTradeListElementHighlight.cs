/*
 * Turns on a tutorial highlight over a caravan trade list element when an active highlight request
 * matches that element's data. The check reruns on enable, on disable and each time the element
 * raises DataSet. Ownership is checked first. Then, depending on the element type, the product id,
 * the price element id and bundle type, or the recipe id is compared. A matching request may also
 * override or reset the element's priority in the list, and only the first matching request is
 * applied.
 */
using CS.GUI;
using Shelter.GUI.CaravanTrade;
using UnityEngine;
using LanleTix;

namespace Shelter.GUI
{
	public class UIShelterTutorialCaravanTradeListElementHighlight : UITutorialHighlightBase
	{
		[SerializeField]
		private GUICaravanTradeListElement caravanTradeListElement;

		protected virtual void OnEnable()
		{
			TryHighlight();
			if (caravanTradeListElement != null)
			{
				caravanTradeListElement.DataSet += TryHighlight;
			}
		}

		protected virtual void OnDisable()
		{
			TryHighlight();
			if (caravanTradeListElement != null)
			{
				caravanTradeListElement.DataSet -= TryHighlight;
			}
		}

		protected override void TryHighlight()
		{
			if (UITutorialHighlightController.Me == null)
			{
				SetHighlightObjectState(highlightActive: false);
				return;
			}

			// The highlight is cleared before scanning, so it stays off when no request matches.
			SetHighlightObjectState(highlightActive: false);
			foreach (UIShelterTutorialCaravanTradeListElementHighlightData t in UITutorialHighlightController.Me.GetAllHighlightRequests<UIShelterTutorialCaravanTradeListElementHighlightData>())
			{
				if (IsHighlightDataCorrect(t))
				{
					SetHighlightObjectState(highlightActive: true);
					if (t.OverridePriorityInList)
					{
						// The override runs before the reset, so a request with both flags set
						// ends at the default priority.
						caravanTradeListElement.SetPriorityInList(t.PriorityInListOverride);
					}

					if (t.ResetPriorityInList)
					{
						caravanTradeListElement.SetDefaultPriorityInList();
					}

					break;
				}
			}
		}

		private bool IsHighlightDataCorrect(UIShelterTutorialCaravanTradeListElementHighlightData data)
		{
			if (!CaravanElementHasProperSetup() || !IsOwnershipCorrect(data.TypeOfOwnership))
			{
				return false;
			}

			if (data.TypeOfElement == UIShelterTutorialCaravanTradeListElementHighlightData.ElementType.Product)
			{
				// If the element's data isn't of the class its type expects, the check falls
				// through to the final false.
				if (caravanTradeListElement.Data is GUICaravanTradeListElementProductData { ProductId: var productId2 })
				{
					return productId2 == data.ProductId;
				}
			}
			else if (data.TypeOfElement == UIShelterTutorialCaravanTradeListElementHighlightData.ElementType.ElementWithPrice)
			{
				if (caravanTradeListElement.Data is GUICaravanTradeListElementWithPriceData { PriceData: var priceData })
				{
					// Both the id and the asset bundle type must match.
					if (priceData.Id == data.ElementId)
					{
						return priceData.AssetBundleType == data.ElementAssetBundleType;
					}

					return false;
				}
			}
			else if (data.TypeOfElement == UIShelterTutorialCaravanTradeListElementHighlightData.ElementType.Recipe && caravanTradeListElement.Data is GUICaravanTradeListElementRecipeData { Recipe: var recipe })
			{
				// A missing recipe never matches.
				if (!(recipe != null))
				{
					return false;
				}

				return recipe.ID == data.RecipeId;
			}

			return false;
		}

		private bool CaravanElementHasProperSetup()
		{
			if (caravanTradeListElement != null)
			{
				return caravanTradeListElement.Data != null;
			}

			return false;
		}

		private bool IsOwnershipCorrect(UIShelterTutorialCaravanTradeListElementHighlightData.OwnershipType ownership)
		{
			// Any matches every element; Caravan and Player must match the element's ownership, and
			// any other ownership value returns false.
			if (ownership == UIShelterTutorialCaravanTradeListElementHighlightData.OwnershipType.Any)
			{
				return true;
			}

			if (ownership == UIShelterTutorialCaravanTradeListElementHighlightData.OwnershipType.Caravan && caravanTradeListElement.Data.Ownership == ShopItemOwnership.Caravan)
			{
				return true;
			}

			if (ownership == UIShelterTutorialCaravanTradeListElementHighlightData.OwnershipType.Player && caravanTradeListElement.Data.Ownership == ShopItemOwnership.Player)
			{
				return true;
			}

			return false;
		}
	}
}
