/*
 * Asset holding the fame thresholds at which each kind of dish requirement becomes available, plus
 * a mapping from dish product types to product groups. The dish provider adds the seafood, vegan,
 * saucy and spicy requirements when the fame level is at or above the matching threshold.
 * GetProductsByType returns the product list of the first collection whose type matches. For a
 * type with no entry it returns a new empty list, so callers always get a list.
 */
namespace Cardboards
{
	using System.Collections.Generic;
	using UnityEngine;

	[CreateAssetMenu(fileName = "CardboardsConfiguration", menuName = "CardboardsConfiguration")]
	public class CardboardsConfiguration : ScriptableObject
	{
		/// <summary>
		/// Values come from the inspector. A threshold of 0 makes that requirement available from
		/// fame 0 upwards.
		/// </summary>
		[SerializeField]
		private int specificProductRequirementMinimumFameLevel;
		[SerializeField]
		private int specificSeasoningRequirementMinimumFameLevel;
		[SerializeField]
		private int veganRequirementMinimumFameLevel;
		[SerializeField]
		private int seafoodRequirementMinimumFameLevel;
		[SerializeField]
		private int saucyRequirementMinimumFameLevel;
		[SerializeField]
		private int spicyRequirementMinimumFameLevel;
		[SerializeField]
		private int temperatureRequirementMinimumFameLevel;
		[SerializeField]
		private List<DishProductTypeCollection> dishProductTypeCollections;

		[SerializeField]
		private List<CardboardMoodController> CardboardCollections;

		public int SpecificProductRequirementMinimumFameLevel
		{
			get { return specificProductRequirementMinimumFameLevel; }
		}
		
		public int SpecificSeasoningRequirementMinimumFameLevel
		{
			get { return specificSeasoningRequirementMinimumFameLevel; }
		}
		
		public int VeganRequirementMinimumFameLevel
		{
			get { return veganRequirementMinimumFameLevel; }
		}
		
		public int SeafoodRequirementMinimumFameLevel
		{
			get { return seafoodRequirementMinimumFameLevel; }
		}
		
		public int SaucyRequirementMinimumFameLevel
		{
			get { return saucyRequirementMinimumFameLevel; }
		}
		
		public int SpicyRequirementMinimumFameLevel
		{
			get { return spicyRequirementMinimumFameLevel; }
		}
		
		public int TemperatureRequirementMinimumFameLevel
		{
			get { return temperatureRequirementMinimumFameLevel; }
		}
		

		/// <summary>
		/// Scans the collections in order, so if a type appears twice, the later entry is ignored.
		/// The returned list is the asset's own serialized list, not a copy, so changing it changes
		/// the loaded asset.
		/// </summary>
		public List<ProductGroup> GetProductsByType(DishProductType dishProductType)
		{
			foreach (DishProductTypeCollection dpc in dishProductTypeCollections)
			{
				if (dpc.DishProductType == dishProductType)
				{
					return dpc.ProductsCollection;
				}
			}

			return new List<ProductGroup>();
		}

		/// <summary>
		/// Serializable so that Unity can show and save these type-to-products pairs as a list in
		/// the inspector.
		/// </summary>
		[System.Serializable]
		private class DishProductTypeCollection
		{
			[SerializeField]
			private DishProductType dishProductType;
			[SerializeField]
			private List<ProductGroup> productsCollection;

			public DishProductType DishProductType
			{
				get { return dishProductType; }
			}

			public List<ProductGroup> ProductsCollection
			{
				get { return productsCollection; }
			}
		}
	}
}
