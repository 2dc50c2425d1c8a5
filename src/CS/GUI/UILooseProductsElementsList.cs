/*
 * Lists loose products from the baking configuration, split into decoration products, which have
 * decoration data, and normal ones, which do not. The two show flags pick which groups a rebuild
 * includes, and each entry keeps its product ID for selection.
 */
using System.Collections.Generic;
using Baking;
using UnityEngine;

namespace CS.GUI
{
	public class UILooseProductListElement : UIListElement
	{
		[SerializeField] private AutoLocalizedText nameLabel = null;
		
		public int ToppingID { get; private set; }
		
		public void SetData(int looseProductID, string displayName)
		{
			ToppingID = looseProductID;
			
			if (nameLabel != null)
			{
				nameLabel.text = displayName;
			}
		}
	}
	
	public class UILooseProductsElementsList : UIElementsList<UILooseProductListElement>
	{
		public bool ShowDecorationProducts { get; set; }
		public bool ShowNormalProducts { get; set; }
		
		public void SelectLooseProductElement(int toppingID)
		{
			foreach (UILooseProductListElement element in ListElementsRead)
			{
				if (element.ToppingID == toppingID)
				{
					SelectElement(element);
					break;
				}
			}
		}
		
		protected override void CreateElements()
		{
			base.CreateElements();
			
			IReadOnlyList<int> looseProductIDs = Game.Configurations.Baking.LooseProducts.LooseProductsIDs;
			foreach (int produtID in looseProductIDs)
			{
				LooseProductDecorationData decorationData = Game.Configurations.Baking.LooseProducts.FindLooseProductDecorationData(produtID);
				// With both flags false the list stays empty, and with both true every configured
				// product is listed. Each listed ID needs dispenser data for its display name.
				if(decorationData == null && ShowNormalProducts || decorationData != null && ShowDecorationProducts)
				{
					CreateElementInstance().SetData(produtID, Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(produtID).DisplayName);
				}
			}
		}
	}
}
