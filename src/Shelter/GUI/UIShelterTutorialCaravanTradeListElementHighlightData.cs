/*
 * A serializable tutorial request naming a caravan trade list element to highlight. The element
 * type decides which fields apply: recipe id for Recipe, product id for Product, and element id
 * plus asset bundle type for ElementWithPrice. Ownership narrows the match to player or caravan
 * items, or Any accepts both. The priority flags let a matching request override the element's
 * list priority with a value or reset it to the default.
 */
using System;
using CS.GUI;
using UnityEngine;

namespace Shelter.GUI
{
	[Serializable]
	public class UIShelterTutorialCaravanTradeListElementHighlightData : UITutorialHighlightData
	{
		public enum ElementType
		{
			Recipe,
			Product,
			ElementWithPrice
		}

		public enum OwnershipType
		{
			Player,
			Caravan,
			Any
		}

		[SerializeField]
		private ElementType typeOfElement;
		[SerializeField]
		private OwnershipType typeOfOwnership;
		[Header("[ Valid only if TypeOfElement in Recipe ]")]
		[SerializeField]
		private int recipeId;
		[Header("[ Valid only if TypeOfElement is Product]")]
		[SerializeField]
		private int productId;
		[Header("[ Valid only if TypeOfElement is ElementWithPrice ]")]
		[SerializeField]
		private int elementId;
		[Header("[ Valid only if TypeOfElement ElementWithPrice ]")]
		[SerializeField]
		private AssetBundleType elementAssetBundleType;
		[SerializeField]
		private bool overridePriorityInList;
		[SerializeField]
		private int priorityInListOverride;
		[SerializeField]
		private bool resetPriorityInList;

		public ElementType TypeOfElement => typeOfElement;

		public OwnershipType TypeOfOwnership => typeOfOwnership;

		public int RecipeId => recipeId;

		public int ProductId => productId;

		public int ElementId => elementId;

		public AssetBundleType ElementAssetBundleType => elementAssetBundleType;

		public bool OverridePriorityInList => overridePriorityInList;

		public int PriorityInListOverride => priorityInListOverride;

		public bool ResetPriorityInList => resetPriorityInList;
	}
}
