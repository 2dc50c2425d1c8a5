/*
 * Fills the summary panel for one day from the archived day data. The money and dish sections
 * receive the data directly, and this class writes the day number, the gained experience, an
 * average dish rating and a random generic comment. The average combines scores from regular
 * dishes and order dishes whose serve results can still be found, and turns the mean into a rating
 * through the dish evaluation config. The count helpers look up the same serve results to count
 * served orders and set matches.
 */
using DayData = Sushi.DataArchive.DayData;
using DayDishesData = Sushi.DataArchive.DayDishesData;
using UnityEngine;
using TMPro;
using LanleTix;

namespace Sushi.GUI.DaySummary
{
    public class GUISushiDaySummaryCommonInfo : MonoBehaviour
    {
        private const string DAY_COUNT_LOC_ID = "DLC_Sushi_day";
        private const string DAILY_EXP_REWARD_LOC_ID = "DLC_Sushi_dayExp";
        private const string SPECIAL_CUSTOMER_COUNT_LOC_ID = "DLC_Sushi_specialCustomerCount";
        private const string REGULAR_CUSTOMER_COUNT_LOC_ID = "DLC_Sushi_ordinaryCustomerCount";

        [SerializeField]
        private GUISushiDaySummaryMoneyInfo moneyInfo;

        [SerializeField]
        private GUISushiDaySummaryDishesInfo dishesInfo;
        
        [SerializeField]
        private TMP_Text gainedExpLabel;

        [SerializeField]
        private TMP_Text dayCounterLabel;

        [SerializeField]
        private GUISushiDishRatingControl averageRatingControl;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI commentLabel;

        public void Refresh(int day)
        {
            DayData dayData = Game.CurrentSushiGameService.DataArchive.GetDayData(day);

            moneyInfo.Refresh(dayData);
            dishesInfo.Refresh(dayData);

            RefreshGeneralInfo(dayData);
        }

        private void RefreshGeneralInfo(DayData dayData)
        {
            dayCounterLabel.text = string.Format(Localization.Get(DAY_COUNT_LOC_ID), dayData.Day);
            gainedExpLabel.text = string.Format(Localization.Get(DAILY_EXP_REWARD_LOC_ID), dayData.Exp.ExpGained);
            averageRatingControl.Show(GetAverageDishRating(dayData.Dishes));

            commentLabel.text = TryGetCommentLocId(out string locId) ? locId : string.Empty;
        }

        /// <summary>
        /// Sums scores only over serve results that are found, so ids without a result are neither
        /// scored nor counted. Example: a regular dish scored 80 and an order scored 60 give 140 /
        /// 2 = 70. With no results the sum stays 0 and 0 goes to GetCustomerRating, because the
        /// division is guarded.
        /// </summary>
        private DishRating GetAverageDishRating(DayDishesData dayDishesData)
        {
            float averageScore = 0;
            int numbersOfDishes = 0;
            foreach (int regularDishId in dayDishesData.RegularDishIds)
            {
                if (Game.CurrentSushiGameService.DishServe.TryFindRegularDishServeResult(regularDishId, out RegularDishServeResult result))
                {
                    averageScore += result.DishEvaluationData.Score;
                    numbersOfDishes++;
                }
            }

            foreach (int orderId in dayDishesData.OrderIds)
            {
                if (Game.CurrentSushiGameService.DishServe.TryFindOrderDishServeResult(orderId, out OrderDishServeResult result))
                {
                    averageScore += result.DishEvaluationData.Score;
                    numbersOfDishes++;
                }
            }

            if (numbersOfDishes > 0)
            {
                averageScore /= numbersOfDishes;
            }

            return Game.Configurations.Sushi.DishEvaluation.ConfigData.GetCustomerRating(averageScore);
        }

        /// <summary>
        /// Counts the order ids that still have a serve result, whatever their score.
        /// </summary>
        private int CalculateServedSpecialCustomerCount(DayDishesData dayDishesData)
        {
            int servedSpecialCustomerCount = 0;
            foreach (int orderId in dayDishesData.OrderIds)
            {
                if (Game.CurrentSushiGameService.DishServe.TryFindOrderDishServeResult(orderId, out OrderDishServeResult result))
                {
                    servedSpecialCustomerCount++;
                }
            }

            return servedSpecialCustomerCount;
        }

        /// <summary>
        /// Starts from the served order count and adds each found regular dish whose evaluation
        /// matched a set, where a MatchedSetId of -1 means no match. Example: 2 found orders plus 3
        /// regular dishes, one of them matching a set, give 3.
        /// </summary>
        private int CalculateServedSetCount(DayDishesData dayDishesData)
        {
            int servedSpecialSetCount = CalculateServedSpecialCustomerCount(dayDishesData);
            
            foreach (int regularDishId in dayDishesData.RegularDishIds)
            {
                if (Game.CurrentSushiGameService.DishServe.TryFindRegularDishServeResult(regularDishId, out RegularDishServeResult result)
                    && result.DishEvaluationData.MatchedSetId != -1)
                {
                    servedSpecialSetCount++;
                }
            }

            return servedSpecialSetCount;
        }
        
        /// <summary>
        /// Picks one generic comment record at random. The null-conditional access yields null when
        /// no record comes back, and the caller then clears the label.
        /// </summary>
        private bool TryGetCommentLocId(out string locId)
        {
            SushiDishEvaluationStrings strings = Game.Configurations.Sushi.DishEvaluation.Strings;
            locId = strings.GenericCommentRecords.RandomElement()?.LocId;
            return locId != null;
        }
    }
}
