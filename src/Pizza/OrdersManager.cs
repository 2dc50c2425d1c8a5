/*
 * Tracks active pizza orders up to a concurrency limit and keeps finished ones in a history list.
 * DrawOrder picks a template: a forced one, a uniform pick in sandbox mode, or a weighted pick
 * from the tier list or the custom menu. StartOrder turns the template into a live order while the
 * limit allows, and EndOrder or RerollOrder take it out again. Listeners follow each step through
 * the drawn, started, ended and rerolled events. The lists, the ID counter and the last drawn ID
 * are saved through OrdersManagerSave and restored by SetFromSave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using Pizza.GUI.PhoneUI;
using UnityEngine;
using LanleTix;

namespace Pizza
{
	public class OrdersManager : ISaveable
	{
		/// <summary>
		/// One-shot override set by SetDrawOrderForced; the next DrawOrder returns it and clears
		/// it.
		/// </summary>
		private PizzaOrderTemplate forced;
		
		private List<PizzaOrder> currentOrders = new List<PizzaOrder>();
		private List<PizzaOrder> ordersHistory = new List<PizzaOrder>();
		/// <summary>
		/// Value passed to PizzaOrderTemplate.CreateOrder for the next order. It only grows while
		/// running, is zeroed by Initialize and is restored from saves.
		/// </summary>
		private int globalIdCounter;
		/// <summary>
		/// -1 means no order has been drawn since the last reset.
		/// </summary>
		private int lastOrderDrawn = -1;
		
		public event Action<PizzaOrderTemplate> OrderDrawn;
		public event OrderStartedEvent OrderStarted;
		public event OrderEndedEvent OrderEnded;
		public event OrderRerolledEvent OrderRerolled;

		public System.Collections.ObjectModel.ReadOnlyCollection<PizzaOrder> CurrentOrders => this.currentOrders.AsReadOnly();
		public System.Collections.ObjectModel.ReadOnlyCollection<PizzaOrder> OrdersHistory => this.ordersHistory.AsReadOnly();

		public int MaxConcurentOrders { get; private set; }

		public int CurrentOrdersCount => this.currentOrders.Count;

		/// <summary>
		/// False once the active count reaches the limit, e.g. 3 active orders against a limit of
		/// 3; StartOrder applies the same check.
		/// </summary>
		public bool OrderingEnabled => CurrentOrders.Count < MaxConcurentOrders;

		public int LastOrderDrawn => lastOrderDrawn;


		/// <summary>
		/// Registers for saving and zeroes the ID counter; the order lists are left as they are.
		/// </summary>
		public void Initialize(int maxConcurentOrders)
		{
			MaxConcurentOrders = maxConcurentOrders;
			Game.SaveLoadManager.RegisterToSave(this);
			globalIdCounter = 0;
		}

		/// <summary>
		/// Clears both lists and the last drawn ID but leaves the ID counter, which Initialize
		/// resets.
		/// </summary>
		public void Deinitialize()
		{
			Game.SaveLoadManager.UnregisterFromSave(this);
			currentOrders?.Clear();
			ordersHistory?.Clear();
			lastOrderDrawn = -1;
		}

		public bool SaveInDefaultSave => false;

		public int SavePriority => 0;

		public ISavePack SaveYourself()
		{
			return new OrdersManagerSave().Set(this);
		}

		/// <summary>
		/// A forced template skips filtering, lastOrderDrawn and OrderDrawn. Otherwise the
		/// templates for the tier, or all templates in sandbox mode, lose exceptThis and any that
		/// fail PizzaHelpers.OrderIsAcceptable, and false is returned only when none remain.
		/// </summary>
		public bool DrawOrder(int playerTier, List<int> knownDoughRecipes, List<int> knownSauceRecipes, List<int> knownIngredients, out PizzaOrderTemplate order, int exceptThis = -1)
		{
			if (forced != null)
			{
				order = forced;
				forced = null;
				return true;
			}

			order = null;

			var availableOrders = GameManager.Me.GameState.HasFlag(GameState.PizzaSandbox) ? Game.Configurations.Pizza.Orders.GetAllOrders() : Game.Configurations.Pizza.Orders.GetAllOrdersForTier(playerTier);
			var productCategories = Game.Configurations.Common.Products.GetProductsCategoriesByContent(PizzaOrderTemplate.productCategoriesContents);
			var maxNumberOfIdenticalIngredients = Game.Configurations.Pizza.Constants.PizzaOrdersConstants.MaxNumberOfIdenticalIngredients;
			availableOrders.RemoveAll(o => o.OrderID == exceptThis || !PizzaHelpers.OrderIsAcceptable(o, knownDoughRecipes, knownSauceRecipes, knownIngredients, productCategories, maxNumberOfIdenticalIngredients));

			if (availableOrders.Count > 0)
			{
				if (!GameManager.Me.GameState.HasFlag(GameState.PizzaSandbox))
				{
					var service = Game.Services.GetService<PizzaService>();
					var useCustomMenu = service.CustomMenuService.IsMenuEnabledAndActive;
					// With the custom menu active, the weighted draw uses the menu's selected
					// recipes instead of the filtered list, which then only decides whether a draw
					// happens at all.
					var listUsedToDrawAnOrder = useCustomMenu ? GUIKitchen.Me.PizzaCustomMenu.SelectedRecipes : availableOrders;
					order = DrawFromList(playerTier, listUsedToDrawAnOrder);
				}
				else
				{
					// Sandbox picks uniformly and ignores draw probabilities.
					order = availableOrders.RandomElement();
				}

				if (order != null)
				{
					lastOrderDrawn = order.OrderID;
				}

				OrderDrawn?.Invoke(order);

				return true;
			}

			return false;
		}

		public bool SetDrawOrderForced(int orderId)
		{
			// Searches all orders, not just the player's tier; an unknown ID returns false and
			// clears any earlier forced template.
			forced = Game.Configurations.Pizza.Orders.GetAllOrders().FirstOrDefault(o => o.OrderID == orderId);
			return forced != null;
		}

		public PizzaOrder StartOrder(int orderId, List<int> knownDoughRecipes, List<int> knownSauceRecipes, List<int> knownIngredients, bool rerolled)
		{
			PizzaOrderTemplate orderTemplate = Game.Configurations.Pizza.Orders.GetAllOrders().FirstOrDefault(o => o.OrderID == orderId);
			return orderTemplate != null ? StartOrder(orderTemplate, knownDoughRecipes, knownSauceRecipes, knownIngredients, rerolled) : null;
		}

		/// <summary>
		/// Returns null without side effects when the active list is full. The counter is passed to
		/// CreateOrder before it is raised: with a counter of 5 the new order gets 5 and the next
		/// one 6. OrderStarted fires before the counter moves.
		/// </summary>
		public PizzaOrder StartOrder(PizzaOrderTemplate order, List<int> knownDoughRecipes, List<int> knownSauceRecipes, List<int> knownIngredients, bool rerolled)
		{
			if (currentOrders.Count < MaxConcurentOrders)
			{
				var newOrder = PizzaOrderTemplate.CreateOrder(order, knownDoughRecipes, knownSauceRecipes, knownIngredients, Game.Configurations.Common.Products.GetProductsCategoriesByContentID("pizza"), globalIdCounter);
				currentOrders.Add(newOrder);
				OrderStarted?.Invoke(newOrder);
				globalIdCounter = globalIdCounter + 1;

				// Rerolled orders start without a phone notification.
				if (!rerolled)
				{
					Game.KitchenServices.MobileNotifications.Notify<OrdersView>();
				}

				return newOrder;
			}

			return null;
		}

		public bool DrawAndStartOrder(int playerTier, List<int> knownDoughRecipes, List<int> knownSauceRecipes, List<int> knownIngredients, bool rerolled)
		{
			return DrawAndStartOrder(playerTier, knownDoughRecipes, knownSauceRecipes, knownIngredients, rerolled, out PizzaOrderTemplate _, out PizzaOrder _);
		}

		/// <summary>
		/// A false result means either no template was available or the active list was full; in
		/// the second case orderBase is still set.
		/// </summary>
		public bool DrawAndStartOrder(int playerTier, List<int> knownDoughRecipes, List<int> knownSauceRecipes, List<int> knownIngredients, bool rerolled, out PizzaOrderTemplate orderBase, out PizzaOrder order, int exceptThis = -1)
		{

			if (DrawOrder(playerTier, knownDoughRecipes, knownSauceRecipes, knownIngredients, out orderBase, exceptThis))
			{
				order = StartOrder(orderBase, knownDoughRecipes, knownSauceRecipes, knownIngredients, rerolled);

				return order != null;
			}

			order = null;
			return false;
		}

		/// <summary>
		/// Weighted pick by running sum. With weights 1 and 3 the total is 4; a roll of 2.5 passes
		/// the first order (sum 1) and stops at the second (sum 4). The final random pick covers a
		/// roll that float rounding leaves above every running sum.
		/// </summary>
		private PizzaOrderTemplate DrawFromList(int playerTier, IReadOnlyList<PizzaOrderTemplate> orders)
		{
			float totalPopularity = orders.Sum(order => order.GetDrawProbability(playerTier));
			float number = UnityEngine.Random.Range(0, totalPopularity);
			float currentSum = 0;

			for (int i = 0; i < orders.Count; i++)
			{
				var order = orders[i];
				currentSum += order.GetDrawProbability(playerTier);
				if (number <= currentSum)
				{
					return order;
				}
			}

			return orders.RandomElement();
		}

		/// <summary>
		/// Only orders in the active list are ended; any other order returns false. A pizza that
		/// fails PizzaDoughScore.ShouldFailDueToPizzaExtrems zeroes the reward first, and the order
		/// reaches the history before OrderEnded fires.
		/// </summary>
		public bool EndOrder(PizzaOrder order, PizzaBase attachedPizza)
		{
			if (currentOrders.Contains(order))
			{
				currentOrders.Remove(order);
				if (PizzaDoughScore.ShouldFailDueToPizzaExtrems(attachedPizza)){
					order.OverrideReward(0);
				}

				ordersHistory.Add(order);
				OrderEnded?.Invoke(order);

				// Order summaries are collected only when a pizza is attached.
				if (attachedPizza != null)
				{
					Game.Services.GetService<PizzaService>().OrdersSummaryManager?.CollectOrderSummary(attachedPizza, order);
				}
				return true;
			}

			return false;
		}

		public bool RerollOrder(PizzaOrder order, out PizzaOrder newOrder)
		{        
			// The perk is consumed only once a new order is started, so a failed precondition or
			// draw never spends it.
			if (!Game.Services.TryGetService<PizzaService>(out var service) || service.RecipesManager == null || service.PlayerStats == null || !currentOrders.Contains(order) || !SkillSystem.TryGetPerkStatic<RerollOrderPizzaPerk>(out var rerollPerk) || !rerollPerk.CanBeUse)
			{
				newOrder = null;
				return false;
			}

			// The old order is removed before drawing so its slot is free. If the draw fails, it
			// is put back at its previous position.
			int oldIndex = currentOrders.IndexOf(order);
			currentOrders.Remove(order);
			// The old order's ID is passed as the exclusion so the draw skips it, and the rerolled
			// flag suppresses the notification.
			if (DrawAndStartOrder(
				service.PlayerStats.GetPlayerTier(),
				service.RecipesManager.GetKnownAndUsableDoughRecipes(),
				service.RecipesManager.GetKnownAndUsableSauceRecipes(),
				PizzaProductsManager.Me.GetAvailableAndUsableProductsIDs(), true, out _, out newOrder, order.ID))
			{
				rerollPerk.Use();
				newOrder.Debug();

				// The replaced order is neither added to the history nor reported through
				// OrderEnded; listeners get only OrderRerolled.
				OrderRerolled?.Invoke(order, newOrder);
			    return true;
		    }

		    currentOrders.Insert(oldIndex, order);
		    newOrder = null;
		    return false;
		}

		public bool IsOrderActive(int globalId)
		{
			return currentOrders.Any(o => o.GlobalId == globalId);
		}

		/// <summary>
		/// With checkAllSourcesScore off, a single score must reach minimumScoreToMatch: the whole
		/// pizza's score or the one for scoreSource. With it on, every ScoreSourceType value must
		/// reach it. If checkAllSourcesScoreWithMinimalMatchInAnySource is also set, at least
		/// minimalMatchInAnySourceCount sources must reach it, including each source in
		/// mustHaveSources. Comparisons follow the enums' underlying order.
		/// </summary>
		public static bool CheckScore(OrderSummaryData orderSummaryData,
			bool checkWholePizzaScore,
			bool checkAllSourcesScore,
			bool checkAllSourcesScoreWithMinimalMatchInAnySource,
			int minimalMatchInAnySourceCount,
			OrderSummaryData.ScoreSourceType scoreSource,
			OrderSummaryData.ScoreType minimumScoreToMatch,
			List<OrderSummaryData.ScoreSourceType> mustHaveSources)
		
		{
			bool resultOk = false;
			if (checkAllSourcesScore)
			{
				resultOk = true; 
				
				if (checkAllSourcesScoreWithMinimalMatchInAnySource)
				{
					int passed = 0; 
					if (mustHaveSources == null) mustHaveSources = new List<OrderSummaryData.ScoreSourceType>();
					// A copy is trimmed so the caller's list stays unchanged, and each passing
					// source is struck off. With a count of 2 and one must-have source, two
					// passing sources that include it give true, and two that leave it out give
					// false.
					var mustHaveSourcesCopy = mustHaveSources.ToList();
					
					foreach (OrderSummaryData.ScoreSourceType sourceType in Enum.GetValues(typeof(OrderSummaryData.ScoreSourceType)))
					{
						if (orderSummaryData.GetScoreForSource(sourceType) >= minimumScoreToMatch)
						{
							passed++;
							mustHaveSourcesCopy.Remove(sourceType);
						}
					}
					
					resultOk = passed >= minimalMatchInAnySourceCount && mustHaveSourcesCopy.Count == 0;
				}
				else
				{
					foreach (OrderSummaryData.ScoreSourceType sourceType in Enum.GetValues(typeof(OrderSummaryData.ScoreSourceType)))
					{
						if (orderSummaryData.GetScoreForSource(sourceType) < minimumScoreToMatch)
						{
							resultOk = false;
							break;
						}
					}
				}
			}
			else
			{
				var score = OrderSummaryData.ScoreType.None;
				if (checkWholePizzaScore)
				{
					score = orderSummaryData.GetPizzaScore();
				}
				else
				{
					score = orderSummaryData.GetScoreForSource(scoreSource);
				}
				
				if (score >= minimumScoreToMatch)
				{
					resultOk = true;
				}
			}
			
			return resultOk;
		}

		/// <summary>
		/// Adopts the given lists as they are and registers each active order with
		/// PizzaOrderTimeManager, so its timing resumes after loading.
		/// </summary>
		public void SetFromSave(int globalIdCounter, List<PizzaOrder> currentOrders, List<PizzaOrder> ordersHistory, int lastOrderDrawn)
		{
			this.currentOrders = currentOrders;
			this.ordersHistory = ordersHistory;
			this.globalIdCounter = globalIdCounter;
			this.lastOrderDrawn = lastOrderDrawn;
			
			foreach (var currentOrder in currentOrders)
			{
				TemporalSingleton<PizzaOrderTimeManager>.Me.RegisterPizzaOrder(currentOrder);
			}

		}

		public void RegisterOrderStartedEventHandler(OrderStartedEvent onOrderStarted)
		{
			OrderStarted += onOrderStarted;
		}

		public void UnregisterOrderStartedEventHandler(OrderStartedEvent onOrderStarted)
		{
			OrderStarted -= onOrderStarted;
		}

		public void RegisterOrderEndedEventHandler(OrderEndedEvent onOrderEnded)
		{
			OrderEnded += onOrderEnded;
		}

		public void UnregisterOrderEndedEventHandler(OrderEndedEvent onOrderEnded)
		{
			OrderEnded -= onOrderEnded;
		}
		
		public void RegisterOrderRerolledEventHandler(OrderRerolledEvent orderRerollEvent)
		{
			OrderRerolled += orderRerollEvent;
		}

		public void UnregisterOrderRerolledEventHandler(OrderRerolledEvent orderRerollEvent)
		{
			OrderRerolled -= orderRerollEvent;
		}

		/// <summary>
		/// Save snapshot of the manager; AfterLoad hands it to the PizzaService's OrdersManager
		/// when that service exists.
		/// </summary>
		[Serializable]
		public class OrdersManagerSave : ISavePack
		{
			public List<PizzaOrder> currentOrders = new List<PizzaOrder>();
			public List<PizzaOrder> ordersHistory = new List<PizzaOrder>();
			public int globalIdCounter;
			public int lastOrderDrawn;

			public void AfterLoad()
			{
				if (Game.Services.TryGetService<PizzaService>(out var service))
					service.OrdersManager?.SetFromSave(globalIdCounter, currentOrders, ordersHistory, lastOrderDrawn);
			}

			public void BeforeSave()
			{

			}

			/// <summary>
			/// No binary payload, so the serialized fields carry everything.
			/// </summary>
			public bool BinaryData(out int id, out byte[] data)
			{
				id = int.MinValue;
				data = null;
				return false;
			}

			public void DeserializeBinary(Dictionary<int, byte[]> data)
			{
			}

			/// <summary>
			/// Active orders are stored through GetCopy, while the history field holds the
			/// manager's own list instance.
			/// </summary>
			public ISavePack Set(OrdersManager ordersManager)
			{
				currentOrders = ordersManager.currentOrders.GetCopy();
				ordersHistory = ordersManager.ordersHistory;
				globalIdCounter = ordersManager.globalIdCounter;
				lastOrderDrawn = ordersManager.lastOrderDrawn;
				return this;
			}
		}
	}
}
