/*
 * Serializable records stored by the sushi data archive, one per finished day, holding the day
 * number with money, experience and dish summaries. Each type has a parameterless constructor for
 * deserialization and a constructor that fills it. The properties have private setters, and
 * Json.NET writes them through their JsonProperty attributes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Sushi.DataArchive
{
    [System.Serializable]
    public class DayData
    {
        [JsonProperty] public int Day { get; private set; }
        [JsonProperty] public DayMoneyData Money { get; private set; }
        [JsonProperty] public DayExpData Exp { get; private set; }
        [JsonProperty] public DayDishesData Dishes { get; private set; }

        public DayData()
        {
        }

        public DayData(int day, DayMoneyData moneyData, DayExpData expData, DayDishesData dishesData)
        {
            Day = day;
            Money = moneyData;
            Exp = expData;
            Dishes = dishesData;
        }
    }

    [System.Serializable]
    public class DayDishesData
    {
        /// <summary>
        /// Only the private lists are serialized; the read-only views are marked JsonIgnore so the
        /// data is not written twice.
        /// </summary>
        [JsonProperty] private List<int> orderIds;
        [JsonProperty] private List<int> regularDishIds;

        [JsonIgnore] public IReadOnlyList<int> OrderIds => orderIds;
        [JsonIgnore] public IReadOnlyList<int> RegularDishIds => regularDishIds;

        public DayDishesData()
        {
        }

        public DayDishesData(List<int> orderIds, List<int> regularDishIds)
        {
            // The lists are copied because the archive clears its own collector lists right after
            // building this record.
            this.orderIds = new List<int>(orderIds);
            this.regularDishIds = new List<int>(regularDishIds);
        }
    }
    
    [System.Serializable]
    public class DayExpData
    {
        [JsonProperty] public int TotalExp { get; private set; }
        /// <summary>
        /// This is the difference from the previous day's total, or the full total when no
        /// previous-day record exists.
        /// </summary>
        [JsonProperty] public int ExpGained { get; private set; }

        public DayExpData()
        {
        }

        public DayExpData(int totalExp, int expGained)
        {
            this.TotalExp = totalExp;
            this.ExpGained = expGained;
        }
    }

    [System.Serializable]
    public class DayMoneyData
    {
        [JsonProperty] public float TotalMoney { get; private set; }
        [JsonProperty] public float Income { get; private set; }
        [JsonProperty] public float Expenses { get; private set; }

        public DayMoneyData()
        {
        }

        public DayMoneyData(float totalMoney, float income, float expenses)
        {
            this.TotalMoney = totalMoney;
            this.Income = income;
            this.Expenses = expenses;
        }
    }
}
