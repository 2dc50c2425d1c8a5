/*
 * Serves plated sushi, evaluates it, pays money and experience, and keeps a history of each serve
 * for later lookup and saving. Order dishes must match an active order's set and mark that order
 * served; regular dishes are evaluated freely and earn double money. Both paths share GetRewards,
 * append a result record and raise an event. The history lists persist through the nested save
 * pack, whose AfterLoad pushes them back through the live service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Initialization;
using Newtonsoft.Json;
using UnityEngine;
using WI;

namespace Sushi
{
    [Serializable]
    public class OrderDishServeResult
    {
        /// <summary>
        /// Getter-only properties are filled on deserialization through the constructor, whose
        /// parameter names match the properties.
        /// </summary>
        [JsonProperty]
        public int OrderUniqueId { get; }
        [JsonProperty]
        public float MoneyReward { get; }
        [JsonProperty]
        public int ExpReward { get; }
        [JsonProperty]
        public DishEvaluation.DishEvaluationData DishEvaluationData { get; }

        public OrderDishServeResult(int orderUniqueId, float moneyReward, int expReward,
            DishEvaluation.DishEvaluationData dishEvaluationData)
        {
            OrderUniqueId = orderUniqueId;
            MoneyReward = moneyReward;
            ExpReward = expReward;
            DishEvaluationData = dishEvaluationData;
        }
    }

    [Serializable]
    public class RegularDishServeResult
    {
        /// <summary>
        /// Unlike OrderDishServeResult these have setters, yet DishEvaluationData is getter-only
        /// and comes in through the constructor.
        /// </summary>
        [JsonProperty]
        public int DishId { get; set; }
        [JsonProperty]
        public int PreferredProductId { get; set; }
        [JsonProperty]
        public float MoneyReward { get; set; }
        [JsonProperty]
        public int ExpReward { get; set; }
        [JsonProperty]
        public DishEvaluation.DishEvaluationData DishEvaluationData { get; }


        public RegularDishServeResult(int dishId, int preferredProductId, float moneyReward, int expReward,
            DishEvaluation.DishEvaluationData dishEvaluationData)
        {
            DishId = dishId;
            PreferredProductId = preferredProductId;
            MoneyReward = moneyReward;
            ExpReward = expReward;
            DishEvaluationData = dishEvaluationData;
        }

        /// <summary>
        /// Falls back to a fixed localization id when the evaluated plate matched no configured
        /// set.
        /// </summary>
        public string GetDishLocId()
        {
            if (Game.Configurations.Sushi.Recipes.TryGetSetRecipe(DishEvaluationData.MatchedSetId, out SushiSet matchedSet))
            {
                return matchedSet.LocalizationId;
            }
            
            return "DLC_Sushi_customSet";
        }

        public Sprite GetDishSprite()
        {
            if (Game.Configurations.Sushi.Recipes.TryGetSetRecipe(DishEvaluationData.MatchedSetId, out SushiSet matchedSet))
            {
                return matchedSet.SmallIcon;
            }
            
            return Game.Configurations.Sushi.Recipes.GenericDishIcon;
        }
    }

    public class SushiDishServeService : IInitializable, ISaveable
    {
        private List<OrderDishServeResult> orderDishServeResults = new List<OrderDishServeResult>();

        private List<RegularDishServeResult> regularDishServeResults = new List<RegularDishServeResult>();
        
        public event Action<OrderDishServeResult> OrderDishServed;
        public event Action<RegularDishServeResult> RegularDishServed;

        /// <summary>
        /// Resolved on each access, so it needs a current sushi game service when called.
        /// </summary>
        private SushiOrderManager SushiOrderManager => Game.CurrentSushiGameService.Orders;
        
       
        
        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;
        
        
        
        public bool Initialized { get; private set; }
        
        public IReadOnlyList<OrderDishServeResult> OrderDishServeResults => orderDishServeResults;
        public IReadOnlyList<RegularDishServeResult> RegularDishServeResults => regularDishServeResults;

        /// <summary>
        /// The pack holds the live lists, not copies, so later serves or the Clear in Deinitialize
        /// also change a pack still held.
        /// </summary>
        public ISavePack SaveYourself()
        {
            return new SaveData
            {
                orderDishServeResults = orderDishServeResults,
                regularDishServeResults = regularDishServeResults
            };
        }

        /// <summary>
        /// Replaces the lists outright; results served before the load are dropped.
        /// </summary>
        void Load(SaveData saveData)
        {
            orderDishServeResults = saveData.orderDishServeResults;
            regularDishServeResults = saveData.regularDishServeResults;
        }

        public void Initialize(Action initialized)
        {
            // Asserts it is not initialized yet; registration is unique, and Deinitialize must run
            // before a second Initialize.
            this.AssertNotInitialized();
            
            Game.SaveLoadManager.RegisterToSaveAsUnique(this);

            Initialized = true;

            initialized?.Invoke();
        }

        public virtual void Deinitialize()
        {
            this.AssertInitialized();
            // Clearing the history before unregistering means a fresh start when the service is
            // set up again.
            orderDishServeResults.Clear();
            regularDishServeResults.Clear();
            Game.SaveLoadManager.UnregisterFromSave(this);

            Initialized = false;
        }

        /// <summary>
        /// Find returns the first match or null, so false means no serve with that id is recorded.
        /// </summary>
        public bool TryFindOrderDishServeResult(int orderUniqueId, out OrderDishServeResult result)
        {
            result = orderDishServeResults.Find(x => x.OrderUniqueId == orderUniqueId);
            return result != null;
        }
        
        public bool TryFindRegularDishServeResult(int regularDishId, out RegularDishServeResult result)
        {
            result = regularDishServeResults.Find(x => x.DishId == regularDishId);
            return result != null;
        }          

        public bool TryServeOrderDish(int orderUniqueId, Container plate, out OrderDishServeResult result)
        {
            result = null;
            
            // Rejects unless the order exists, is still Active and has order data.
            if (!SushiOrderManager.TryGetOrderState(orderUniqueId, out SushiOrderState state) ||
                state != SushiOrderState.Active ||
                !SushiOrderManager.TryGetOrderData(orderUniqueId, out SushiOrderData orderData))
            {
                return false;
            }

            if (DishEvaluation.DishEvaluationMethods.ShouldRejectEvaluation(plate))
                return false;

            if (!DishEvaluation.DishEvaluationMethods.DishPlateMatchSet(plate, orderData.Set))
                return false;

            // The order is marked served before evaluation and payment, after the plate has passed
            // both the rejection check and the set match.
            SushiOrderManager.SetOrderServed(orderUniqueId);

            DishEvaluation.DishEvaluationData evaluationData = DishEvaluation.DishEvaluationMethods.Evaluate(plate, orderData.Set);
            (int moneyReward, int expReward) = GetRewards(evaluationData);

            // Money goes to the global player cash as profit, while experience goes to the sushi
            // game's own stats.
            PlayerStats.Me.ChangeCash(moneyReward, PlayerStats.CashType.PROFIT);
            Game.CurrentSushiGameService.PlayerStats.GrantDishExp(expReward);

            result = new OrderDishServeResult(orderUniqueId, moneyReward, expReward, evaluationData);
            orderDishServeResults.Add(result);
            OrderDishServed?.Invoke(result);

            return true;
        }

        public bool TryServeRegularDish(int preferredProductId, Container plate, out RegularDishServeResult result)
        {
            result = null;

            if (DishEvaluation.DishEvaluationMethods.ShouldRejectEvaluation(plate))
                return false;

            DishEvaluation.DishEvaluationData evaluationData = DishEvaluation.DishEvaluationMethods.Evaluate(plate);
            (int moneyReward, int expReward) = GetRewards(evaluationData);
            // Regular dishes earn twice the rounded reward, for example 15 becomes 30; experience
            // is not doubled.
            moneyReward *= 2;

            PlayerStats.Me.ChangeCash(moneyReward, PlayerStats.CashType.PROFIT);
            Game.CurrentSushiGameService.PlayerStats.GrantDishExp(expReward);

            // Regular dishes have no order id, so a local id is generated from the history.
            result = new RegularDishServeResult(GetNextRegularDishId(), preferredProductId, moneyReward, expReward, evaluationData);
            regularDishServeResults.Add(result);
            RegularDishServed?.Invoke(result);

            return true;
        }

        private (int, int) GetRewards(DishEvaluation.DishEvaluationData dishEvaluationData)
        {
            // Example: base money 10 and exp 4 with a rating multiplier of 1.5 give 15 and 6;
            // without a configured multiplier for the rating, base values are kept.
            float moneyReward = SushiDishMoneyMethods.CalculateMoneyReward(dishEvaluationData);
            float expReward = SushiDishExpMethods.CalculateExpReward(dishEvaluationData);

            DishRating rating = Game.Configurations.Sushi.DishEvaluation.ConfigData.GetCustomerRating(dishEvaluationData.Score);
            if (Game.Configurations.Sushi.DishRewards.ConfigData.TryGetRewardMultiplier(rating, out float multiplier))
            {
                moneyReward *= multiplier;
                expReward *= multiplier;
            }

            // The BigTip perk is consumed on the first dish served while it can be used, order or
            // regular alike.
            if (SkillSystem.TryGetPerkUnlockedStatic<BigTip>(out BigTip bigTip) && bigTip.CanBeUse)
            {
                moneyReward *= Mathf.RoundToInt(bigTip.DishPayMultiplier);
                bigTip.Use();
            }

            // Both rewards are rounded to whole numbers only at the end, after all multipliers.
            return (Mathf.RoundToInt(moneyReward), Mathf.RoundToInt(expReward));
        }

        private int GetNextRegularDishId()
        {
            // Ids are one past the current maximum, so existing ids 0, 1 and 4 give 5; an empty
            // history starts at 0.
            if (regularDishServeResults.Count == 0)
                return 0;

            return regularDishServeResults.Max(x => x.DishId) + 1;
        }

        [Serializable]
        private class SaveData : ISavePack
        {
            public List<OrderDishServeResult> orderDishServeResults;
            public List<RegularDishServeResult> regularDishServeResults;

            public bool BinaryData(out int id, out byte[] data)
            {
                id = int.MinValue;
                data = null;

                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }

            public void BeforeSave()
            {
            }

            public void AfterLoad()
            {
                // Hands the loaded lists to the service currently registered as DishServe, which
                // takes them as its own.
                Game.CurrentSushiGameService.DishServe.Load(this);
            }
        }
    }
}
