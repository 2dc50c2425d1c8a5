/*
 * Immutable bundle of what a dish info view shows: localization ids, experience and money rewards,
 * an optional duration, the dish sprite and the evaluation result. Every value is set once in the
 * constructor and exposed through get-only properties.
 */
using Sushi.DishEvaluation;
using UnityEngine;

namespace Sushi.GUI
{
    public class DishInfoData
    {
        public string HeaderLocId { get; }
        public string CustomerTypeLocId { get; }
        public int ExpReward { get; }
        public int MoneyReward { get; }
        public int? Duration { get; }
        public Sprite DishSprite { get; }
        public DishEvaluationData DishEvaluationData { get; }

        public DishInfoData(string headerLocId, string customerTypeLocId, int expReward, int moneyReward, int? duration, Sprite dishSprite, DishEvaluationData dishEvaluationData)
        {
            HeaderLocId = headerLocId;
            CustomerTypeLocId = customerTypeLocId;
            ExpReward = expReward;
            MoneyReward = moneyReward;
            Duration = duration;
            DishSprite = dishSprite;
            DishEvaluationData = dishEvaluationData;
        }
    }
}
