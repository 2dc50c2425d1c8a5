/*
 * Creates new trend data and favours products that have trended less often. TryCreateNew counts
 * each available product's past trend uses and drops excluded products. It then expands the counts
 * into a selection list in which rarer products appear more times, and draws a product, a duration
 * and a wave curve index. Both collections are reused across calls and rebuilt on each call.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using UnityEngine;
using LanleTix;

namespace Sushi
{
	public class CustomersTrendFactory
	{
		private readonly SushiCustomersPreferencesConfig config;
		private readonly SushiTimeManager timeManager;
		private readonly CustomersPreferencesProductsProvider productsProvider;
		
		private readonly Dictionary<int, int> productOccurrenceDictionary = new Dictionary<int, int>();
		private readonly List<int> trendSelectionProductsCollection = new List<int>();
		
		public CustomersTrendFactory(
			SushiCustomersPreferencesConfig config, 
			SushiTimeManager timeManager,
			CustomersPreferencesProductsProvider productsProvider)
		{
			this.config = config;
			this.timeManager = timeManager;
			this.productsProvider = productsProvider;
		}

		public bool TryCreateNew(
			IReadOnlyList<int> previouslyUsedProducts, 
			IReadOnlyList<int> excludedProducts, 
			out CustomersTrendData result)
		{
			// The steps must run in this order, because each one reads the collection that the
			// previous one filled.
			FillProductOccurrenceDictionary(previouslyUsedProducts, excludedProducts);
			UpdateTrendSelectionProductsCollection();
			result = CreateCustomersTrendData();
			
			return result != null;
		}
		
		private void FillProductOccurrenceDictionary(
			IReadOnlyList<int> previouslyUsedProducts,
			IReadOnlyList<int> excludedProducts)
		{
			productOccurrenceDictionary.Clear();

			for (int i = 0; i < productsProvider.AvailableProducts.Count; i++)
			{
				int productId = productsProvider.AvailableProducts[i];
				// Every available product starts at count 1. AvailableProducts must hold no
				// repeated id, since Dictionary.Add throws on a duplicate key.
				productOccurrenceDictionary.Add(productId, 1);
			}

			for (int i = 0; i < previouslyUsedProducts.Count; i++)
			{
				int productId = previouslyUsedProducts[i];
				// History entries for products that are no longer available are ignored.
				if (productOccurrenceDictionary.ContainsKey(productId))
				{
					productOccurrenceDictionary[productId]++;
				}
			}

			for (int i = 0; i < excludedProducts.Count; i++)
			{
				productOccurrenceDictionary.Remove(excludedProducts[i]);
			}
		}
		
		private void UpdateTrendSelectionProductsCollection()
		{
			trendSelectionProductsCollection.Clear();
			
			// Max throws on an empty sequence. Returning here leaves the list empty, so
			// CreateCustomersTrendData returns null and TryCreateNew returns false.
			if (productOccurrenceDictionary.Count == 0)
			{
				return;
			}

			int max = productOccurrenceDictionary.Values.Max();
			foreach (var kvp in productOccurrenceDictionary)
			{
				// Each product gets max - count + 1 copies. Example: counts A 3, B 1, C 2 give max
				// 3, so A gets 1 copy, B gets 3 and C gets 2, and B is drawn with chance 3/6.
				int trendCollectionElementCount = max - kvp.Value + 1;
				for (int i = 0; i < trendCollectionElementCount; i++)
				{
					trendSelectionProductsCollection.Add(kvp.Key);
				}
			}
		}

		private CustomersTrendData CreateCustomersTrendData()
		{
			if (trendSelectionProductsCollection.Count < 1)
			{
				return null;
			}
			
			float duration = UnityEngine.Random.Range(config.TrendDurationRange.x, config.TrendDurationRange.y);
			int productId = trendSelectionProductsCollection.RandomElement();
			int waveConfigIndex = config.IngredientTrendWaveCurves.RandomIndex();

			// The trend begins at the current day clock value and lasts the drawn duration in the
			// same seconds.
			float begin = timeManager.DayRealtimeSeconds;
			float end = begin + duration;
			
			return new CustomersTrendData(productId, waveConfigIndex, begin, end);
		}
	}
}
