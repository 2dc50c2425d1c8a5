/*
 * Counts the day's order and regular dish IDs that have a serve result in the sushi dish serve
 * service, and writes both counts into localized label formats.
 */
using Sushi.DataArchive;
using TMPro;
using UnityEngine;

namespace Sushi.GUI.DaySummary
{
    /// <summary>
    /// How many orders (special customers) and regular dishes were served during the day.
    /// </summary>
    public class GUISushiDaySummaryDishesInfo : MonoBehaviour
    {
        /// <summary>
        /// These are the localization keys for the two label formats.
        /// </summary>
        private const string SPECIAL_CUSTOMER_COUNT_LOC_ID = "DLC_Sushi_specialCustomerCount";
        private const string REGULAR_CUSTOMER_COUNT_LOC_ID = "DLC_Sushi_ordinaryCustomerCount";

        [SerializeField]
        private TMP_Text specialCustomersLabel;

        [SerializeField]
        private TMP_Text regularCustomersLabel;

        public void Refresh(DayData dayData)
        {
            int servedOrders = 0;
            int servedRegularDishes = 0;
            // A day without dish data shows zero for both counts.
            if (dayData.Dishes != null)
            {
                SushiDishServeService dishServe = Game.CurrentSushiGameService.DishServe;
                foreach (int orderId in dayData.Dishes.OrderIds)
                {
                    // Only IDs with a found serve result are counted, and the result itself is
                    // discarded, so an ID listed twice counts twice.
                    if (dishServe.TryFindOrderDishServeResult(orderId, out OrderDishServeResult _))
                    {
                        servedOrders++;
                    }
                }
                foreach (int regularDishId in dayData.Dishes.RegularDishIds)
                {
                    if (dishServe.TryFindRegularDishServeResult(regularDishId, out RegularDishServeResult _))
                    {
                        servedRegularDishes++;
                    }
                }
            }

            if (specialCustomersLabel != null)
            {
                // The count fills the format's first placeholder; each label is optional and is
                // skipped when not assigned.
                specialCustomersLabel.text = string.Format(Localization.Get(SPECIAL_CUSTOMER_COUNT_LOC_ID), servedOrders);
            }
            if (regularCustomersLabel != null)
            {
                regularCustomersLabel.text = string.Format(Localization.Get(REGULAR_CUSTOMER_COUNT_LOC_ID), servedRegularDishes);
            }
        }
    }
}
