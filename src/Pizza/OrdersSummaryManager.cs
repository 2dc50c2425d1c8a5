/*
 * Builds a score summary for each served pizza, keeps those summaries as an in-memory history, and
 * carries part of that history through save and load. CollectOrderSummary asks each scorable
 * component of the pizza for one score cell and wraps the cells with the current day and the
 * order. It appends the summary to history and then raises OnCollectOrder. OrderSummaryData turns
 * a summary into an overall grade, star counts and archive view data. The nested save pack copies
 * a trimmed history into the save, and on load hands the stored list back to the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BC;
using Pizza.GUI.PhoneUI;
using UnityEngine;

namespace Pizza
{
    #region OrderSummaryData
    /// <summary>
    /// One served order: its day, the order, and at most one score cell per source type, as
    /// CollectScore builds it.
    /// </summary>
    [Serializable]
    public class OrderSummaryData
    {
        public enum ScoreSourceType
        {
            Dough,
            Sauce,
            Cheese,
            Ingredient,
            Time,
        }

        /// <summary>
        /// Values are ordered so that comparing them ranks grades, with NotApplicable below None.
        /// </summary>
        public enum ScoreType
        {
            NotApplicable = -1,
            None = 0,
            Bronze,
            Silver,
            Gold,
        }

        public int Day;
        public PizzaOrder PizzaOrder;
        public bool TotallyFailure;
        public List<OrderSummaryDataScoreCell> Score;

        /// <summary>
        /// A source with no cell reads as None, not NotApplicable.
        /// </summary>
        public ScoreType GetScoreForSource(ScoreSourceType sourceType)
        {
            var scoreCell = Score.FirstOrDefault(ss => ss.SourceType == sourceType);
            return scoreCell != null ? scoreCell.Score : ScoreType.None;
        }

        public static string GetLocalizationForScore(ScoreType scoreType)
        {
            var locKey = "";
            switch (scoreType)
            {
                // These two use the enum name itself, "NotApplicable" or "None", as the
                // localization key.
                case ScoreType.NotApplicable:
                case ScoreType.None:
                    locKey = scoreType.ToString();
                    break;
                case ScoreType.Bronze:
                    locKey = "DLC_PIZZA_star_bronze";
                    break;
                case ScoreType.Silver:
                    locKey = "DLC_PIZZA_star_silver";
                    break;
                case ScoreType.Gold:
                    locKey = "DLC_PIZZA_star_gold";
                    break;
            }

            return Localization.Get(locKey);
        }

        public bool IsPerfect()
        {
            return GetPizzaScore() == ScoreType.Gold;
        }

        public int GetNumberOfGoldStars()
        {
            return Score.Count(data => data.Score == ScoreType.Gold);
        }

        /// <summary>
        /// True only when every cell is None, and also for an empty list; a NotApplicable cell
        /// makes it false.
        /// </summary>
        public bool AllComponentsFailed()
        {
            return !Score.Any(s => s.Score != ScoreType.None);
        }

        /// <summary>
        /// Taking the minimum makes the worst component the pizza's grade: cells Gold, Gold, Bronze
        /// give Bronze, and any NotApplicable cell drags the result down to NotApplicable. Min on
        /// an empty sequence throws, so Score needs at least one cell.
        /// </summary>
        public ScoreType GetPizzaScore()
        {
            return Score.Select(s => s.Score).Min();
        }

        public ArchivedOrderSummaryView.ArchivedOrderData ToArchivedOrderData()
        {
            // Missing source types give a null cell from Find. Cheese is wrapped as a one-item
            // list, and ingredients get their own expanded list.
            return new ArchivedOrderSummaryView.ArchivedOrderData(PizzaOrder,
                new PizzaOrderResultSet.ResultSetUIData(
                    Score.Find(x => x.SourceType == ScoreSourceType.Dough), null),
                new PizzaOrderResultSet.ResultSetUIData(
                    Score.Find(x => x.SourceType == ScoreSourceType.Sauce), null),
                new PizzaOrderResultSet.ResultSetUIData(
                    Score.Find(x => x.SourceType == ScoreSourceType.Time), null),
                new List<PizzaOrderResultSet.ResultSetUIData>()
                {
                    new PizzaOrderResultSet.ResultSetUIData(
                        Score.Find(x => x.SourceType == ScoreSourceType.Cheese), null)
                },
                GetIngredientsScoring(
                    Score.Find(x => x.SourceType == ScoreSourceType.Ingredient) as
                        PizzaIngredientsScoring.OrderSummaryDataIngredientScoreCell));
        }

        /// <summary>
        /// The first entry is the whole ingredient cell, followed by one entry per scored
        /// ingredient key with -1 as its second argument. The cell must be non-null and of the
        /// ingredient-scoring cell type.
        /// </summary>
        private List<PizzaOrderResultSet.ResultSetUIData> GetIngredientsScoring(PizzaIngredientsScoring.OrderSummaryDataIngredientScoreCell ingredientScoreCell)
        {
            var list = new List<PizzaOrderResultSet.ResultSetUIData>();
            list.Add(new PizzaOrderResultSet.ResultSetUIData(ingredientScoreCell, null));

            foreach (var ingredientScore in ingredientScoreCell.ingredientScores)
            {
                list.Add(new PizzaOrderResultSet.ResultSetUIData(ingredientScore.Key, -1,
                    ingredientScoreCell.ConvertIngredientResultToUIData(ingredientScore.Key)));
            }

            return list;
        }
    }
    #endregion

    public class OrdersSummaryManager : ISaveable
    {
        [Serializable]
        public class OrdersSummaryManagerSave : ISavePack
        {
            public List<OrderSummaryData> History;

            /// <summary>
            /// Runs after the save data is read and hands History to the live manager. Nothing
            /// happens if the pizza service or its manager is absent.
            /// </summary>
            public void AfterLoad()
            {
                if (Game.Services.TryGetService<PizzaService>(out var pizzaService))
                {
                    pizzaService.OrdersSummaryManager?.OverrideHistory(History);
                }
            }

            public void BeforeSave()
            {
            }

            /// <summary>
            /// Returns false with no payload, so this pack stores nothing as binary data.
            /// </summary>
            public bool BinaryData(out int id, out byte[] data)
            {
                id = Int32.MinValue;
                data = null;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }

            public ISavePack Set(OrdersSummaryManager ordersSummaryManager)
            {
                History = ordersSummaryManager.GetArchivedOrdersSaveData();
                return this;
            }
        }

        /// <summary>
        /// Raised after the summary is already in history, so handlers that read GetHistory see the
        /// current order as the latest entry.
        /// </summary>
        public event Action<PizzaOrder, OrderSummaryData, PizzaBase> OnCollectOrder;
        protected List<OrderSummaryData> history = new List<OrderSummaryData>();

        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;

        public void Initialize()
        {
            Game.SaveLoadManager.RegisterToSave(this);
        }

        public void Deinitialize()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);

            // Emptied on teardown so that a later session does not inherit summaries from this
            // one.
            history.Clear();
        }

        public ISavePack SaveYourself()
        {
            return new OrdersSummaryManagerSave().Set(this);
        }

        public OrderSummaryData CollectOrderSummary(PizzaBase pizzaBase, PizzaOrder pizzaOrder)
        {
            var score = CollectScore(pizzaBase, pizzaOrder);

            var result = new OrderSummaryData();
            result.Day = Game.CurrentPizzaGameService.PizzaTime.CurrentDay;
            result.Score = score;
            result.PizzaOrder = pizzaOrder;

            Game.KitchenServices.MobileNotifications?.Notify<ArchivedOrderSummaryView>();

            // Appending before the event fires keeps history consistent for listeners, such as the
            // streak checks in the achievements manager.
            history.Add(result);
            OnCollectOrder?.Invoke(pizzaOrder, result, pizzaBase);

            return result;
        }

        private List<OrderSummaryDataScoreCell> CollectScore(PizzaBase pizzaBase, PizzaOrder pizzaOrder)
        {
            var result = new List<OrderSummaryDataScoreCell>();
            foreach (var component in pizzaBase.ScorableComponents)
            {
                var score = component.GetScore(pizzaOrder);
                // Keeps the first cell per source type; later cells of the same type are logged
                // and dropped, keeping the one-cell-per-source rule GetScoreForSource relies on.
                if (result.Any(x => x.SourceType == score.SourceType))
                {
                    Debug.LogError($"Multiply IScorablePizzaComponent source type component");
                }
                else
                {
                    result.Add(score);
                }
            }

            return result;
        }

        public void OverrideHistory(List<OrderSummaryData> historyList)
        {
            // A null list leaves the current history untouched. A non-null list is adopted as it
            // is, not copied.
            if (historyList != null)
            {
                history = historyList;
            }
        }

        /// <summary>
        /// Saves all of today's orders, or the last N orders overall when today has fewer than N,
        /// where N is the configured history size. With N = 10 and three orders today, the last 10
        /// orders from any days are saved.
        /// </summary>
        public List<OrderSummaryData> GetArchivedOrdersSaveData()
        {
            var ordersByDay = GetOrdersByDay(Game.CurrentPizzaGameService.PizzaTime.CurrentDay);
            if (ordersByDay.Count < Game.Configurations.Pizza.Constants.PizzaOrdersConstants.NumberOfOrdersToShowInHistory)
                return GetHistory(Game.Configurations.Pizza.Constants.PizzaOrdersConstants.NumberOfOrdersToShowInHistory);
            return ordersByDay;
        }

        public List<OrderSummaryData> GetOrdersByDay(int dayNumber)
        {
            List<OrderSummaryData> result = new List<OrderSummaryData>();
            foreach (var order in history)
            {
                if (order.Day == dayNumber) result.Add(order);
            }
            return result;
        }

        public List<OrderSummaryData> GetHistory(int numberOfLastOrders = 0)
        {
            var result = new List<OrderSummaryData>();
            // Zero means "all". Asking for more than exist also returns everything, so with 3
            // orders a request for 4 gives 3.
            if (numberOfLastOrders == 0 || history.Count < numberOfLastOrders)
            {
                history.ForEach(x => result.Add(x));
            }
            else
            {
                // With 12 orders and a request for 4, Skip(8) leaves the four most recent, in
                // chronological order.
                history.Skip(history.Count - numberOfLastOrders).ToList()
                    .ForEach(x => result.Add(x));
            }

            return result;
        }
    }
}
