/*
 * Chooses which ingredient a customer prefers by mixing a plain random pick with a fixed number of
 * timed trend slots. Initialize builds the products provider. Outside sandbox mode it also builds
 * a trend factory, one CustomersTrendLogic per configured slot, and a per-frame coroutine that
 * fills empty slots during the regular day phase and clears them in other phases.
 * GetPreferredIngredientId runs a weighted lottery between the random pick and each active trend,
 * and a trend's weight follows its wave curve. SaveData holds the histories of products used by
 * trends and by random picks; both selection paths read and append to it, and it is written and
 * restored through the save manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configuration;
using Initialization;
using UnityEngine;
using LanleTix;
using Object = UnityEngine.Object;

namespace Sushi
{
	public class CustomersPreferencesService: IInitializable, ISaveable
	{
		/// <summary>
		/// Wrapper handed to the save manager. It carries no binary payload and restores state only
		/// in AfterLoad.
		/// </summary>
		[Serializable]
		private class SavePack : ISavePack
		{
			public SaveData saveData;

			public SavePack(SaveData saveData)
			{
				this.saveData = saveData;
			}

			public bool BinaryData(out int id, out byte[] data)
			{
				id = int.MinValue;
				data = null;

				return false;
			}

			public void DeserializeBinary(Dictionary<int, byte[]> data)
			{ }

			public void BeforeSave()
			{ }

			public void AfterLoad()
			{
				try
				{
					// Loads into the service instance the game currently exposes. Any exception is
					// caught and logged, so a bad save does not stop loading.
					Game.CurrentSushiGameService.CustomersPreferences
						.Load(saveData);
				}
				catch (Exception)
				{
					Debug.LogError(
						"Failed to load save data of CustomersPreferencesService.");
				}
			}
		}
		/// <summary>
		/// Persisted state: growing histories of product ids used by trends and by random picks,
		/// plus a snapshot of each trend slot's data.
		/// </summary>
		[Serializable]
		private class SaveData
		{
			public List<int> trendUsedProducts = new List<int>();
			public List<int> randomUsedProducts = new List<int>();
			public List<CustomersTrendData> customersTrendData = new List<CustomersTrendData>();
		}

		private SaveData saveData = new SaveData();
		
		private SushiTimeManager timeManager;
		
		private readonly List<CustomersTrendLogic> trends = new List<CustomersTrendLogic>();
		
		private SushiCustomersPreferencesConfig config;

		private Coroutine updateCoroutine;
		
		/// <summary>
		/// Scratch list shared by GetRandomPreferredIngredient and TryStartNewTrend.
		/// GetTrendUsedProducts clears it before each use.
		/// </summary>
		private readonly List<int> productsHelper = new List<int>();
		private readonly List<ProductLotteryEntry> lotteryHelper = new List<ProductLotteryEntry>();

		private CustomersPreferencesProductsProvider productsProvider;
		private CustomersTrendFactory trendFactory;

		public bool Initialized { get; private set; }

		public bool SaveInDefaultSave => false;

		public int SavePriority => 0;

		public IReadOnlyList<ICustomersTrendLogic> Trends => trends;
		
		public void Initialize(Action initialized)
		{
			this.AssertNotInitialized();
			
			Game.SaveLoadManager.RegisterToSave(this);
			
			config = Game.Configurations.Sushi.SushiCustomersPreferences;
			timeManager = Game.CurrentSushiGameService.SushiTime;
			// The provider is created and initialised before the factory, because the factory
			// reads its AvailableProducts.
			productsProvider = new CustomersPreferencesProductsProvider(config,
				Game.CurrentSushiGameService.Recipes);
			productsProvider.Init();
			
            // In sandbox mode there are no slots, factory or coroutine, so the trend list stays
            // empty and every preference is a random pick.
            if (LanleTix.Singleton<GameManager>.Me.IsSandboxMode == false)
			{
				trendFactory = new CustomersTrendFactory(config, timeManager, productsProvider);
				for (int i = 0; i < config.TrendsCount; i++)
				{
					trends.Add(new CustomersTrendLogic(config, timeManager));
				}

				updateCoroutine = Game.Coroutines.StartCoroutine(UpdateRoutine());
			}

			Initialized = true;
			initialized?.Invoke();
		}

		public void Deinitialize()
		{
			this.AssertInitialized();
			
			Game.SaveLoadManager.UnregisterFromSave(this);

			productsProvider.Deinit();
			productsProvider = null;
			trendFactory = null;
			
			// The slots are dropped, so a later Initialize creates fresh ones.
			trends.Clear();
			timeManager = null;
			
			Game.Coroutines.StopAndClearCoroutine(ref updateCoroutine);

			Initialized = false;
		}

		/// <summary>
		/// Rebuilds the trend snapshot in slot order on every save, so Load can map entries back by
		/// index. An empty slot is saved as null.
		/// </summary>
		public ISavePack SaveYourself()
		{
			saveData.customersTrendData.Clear();
			saveData.customersTrendData.AddRange(trends.Select(x => x.Data));
			
			return new SavePack(saveData);
		}

		private void Load(SaveData saveData)
		{
			// Adopts the loaded object as live state, so its histories keep growing after loading.
			this.saveData = saveData;

			// Copies only as many entries as both lists have. For example, 3 saved entries and 2
			// slots restore slots 0 and 1 and drop the third.
			int count = Mathf.Min(saveData.customersTrendData.Count, trends.Count);
			for (int i = 0; i < count; i++)
			{
				trends[i]
					.SetTrendData(saveData.customersTrendData[i]);
			}
		}
		
		public bool CanSelectPreferredIngredient()
		{
			return productsProvider.AvailableProducts.Count > 0;
		}
		
		/// <summary>
		/// In the lottery, id 0 is the random pick and id i+1 is slot i. Example:
		/// RandomIngredientWeight 1, TrendWeight 2, slot 0 active with curve value 0.5, and slot 1
		/// inactive give entries {0: 1, 1: 1}. Each side then wins half the time, and a win for id
		/// 1 returns slot 0's product.
		/// </summary>
		public int GetPreferredIngredientId()
		{
			if (LanleTix.Singleton<GameManager>.Me.IsSandboxMode)
			{
				return GetRandomPreferredIngredient();
			}
			
			lotteryHelper.Clear();
			if (CanSelectRandomPreferredIngredient())
			{
				// The random entry is offered only when some available product is not already held
				// by an active trend.
				lotteryHelper.Add(new ProductLotteryEntry(id: 0, weight: config.RandomIngredientWeight));
			}

			int id = 1; // 1 - based index
			foreach (CustomersTrendLogic customersTrendLogic in trends)
			{
				if (customersTrendLogic.IsTrendActive)
				{
					float trendValue = customersTrendLogic.GetTrendValue();
					lotteryHelper.Add(new ProductLotteryEntry(id, weight: config.TrendWeight * trendValue));
				}

				// The id also advances for inactive slots, which keeps ids aligned with slot
				// indices.
				id++;
			}

			ProductLotteryEntry entry = lotteryHelper.RandomElementWeighted(x => x.weight);
			if (entry.id == 0)
			{
				return GetRandomPreferredIngredient();
			}

			// -1 to get from 1 - based to 0 - based
			int trendIndex = entry.id - 1;
			return trends[trendIndex].TrendProductId;
		}

		/// <summary>
		/// With more products than slots this is true at once. Otherwise each active trend on an
		/// available product is subtracted. For example, 3 products, 3 slots and 2 such trends
		/// leave 1, so the result is true.
		/// </summary>
		private bool CanSelectRandomPreferredIngredient()
		{
			var availableProducts = productsProvider.AvailableProducts;
			
			bool result = availableProducts.Count > trends.Count;
			if (result == false)
			{
				int missingCount = availableProducts.Count;
				foreach (CustomersTrendLogic customersTrendLogic in trends)
				{
					if (customersTrendLogic.IsTrendActive 
					    && availableProducts.Contains(customersTrendLogic.TrendProductId))
					{
						missingCount--;
					}
				}

				result = missingCount > 0;
			}

			return result;
		}


		/// <summary>
		/// Ignores the products of active trends, passes the random-pick history to the helper, and
		/// records the chosen id in that history.
		/// </summary>
		private int GetRandomPreferredIngredient()
		{
			GetTrendUsedProducts(productsHelper);
			
			int productId = CustomersPreferencesHelpers.GetRandomPreferredIngredient(productsProvider.AvailableProducts, 
				saveData.randomUsedProducts, 
				ignoredProducts: productsHelper);
			saveData.randomUsedProducts.Add(productId);
			return productId;
		}
		
		private void GetTrendUsedProducts(List<int> targetList)
		{
			targetList.Clear();
			foreach (CustomersTrendLogic customersTrendLogic in trends)
			{
				if (customersTrendLogic.IsTrendActive)
				{
					targetList.Add(customersTrendLogic.TrendProductId);
				}
			}
		}

		public Rarity GetRandomPreferredRecipeRarity()
		{
			return CustomersPreferencesHelpers.GetRandomPreferredRecipeRarity(config,
				Game.CurrentSushiGameService.Recipes);
		}

		private System.Collections.IEnumerator UpdateRoutine()
		{
			while (true)
			{
				// Outside the regular phase every active slot is emptied with null, which also
				// raises its Changed event.
				bool trendsAllowed = timeManager.CurrentPhase == SushiDayPhase.Regular;
				foreach (CustomersTrendLogic trendLogic in trends)
				{
					if (trendsAllowed == false && trendLogic.IsTrendActive)
					{
						trendLogic.SetTrendData(null);
					}
					else if (trendsAllowed && trendLogic.IsTrendActive == false)
					{
						// An empty or expired slot tries for a new trend every frame. A failed
						// attempt leaves the slot unchanged until the next frame.
						TryStartNewTrend(trendLogic);
					}
				}

				yield return null;
			}
		}

		private void TryStartNewTrend(CustomersTrendLogic trendLogic)
		{
			// Excluding the products of active trends keeps a new trend off any product another
			// slot already holds.
			GetTrendUsedProducts(productsHelper);

			if (trendFactory.TryCreateNew(saveData.trendUsedProducts, productsHelper, out var result))
			{
				// Adding to the history makes this product less likely to be picked by the factory
				// next time.
				saveData.trendUsedProducts.Add(result.ProductId);
				trendLogic.SetTrendData(result);
			}
		}
		
		private readonly struct ProductLotteryEntry
		{
			public readonly int id;
			public readonly float weight;

			public ProductLotteryEntry(int id, float weight)
			{
				this.id = id;
				this.weight = weight;
			}
		}
	}
}
