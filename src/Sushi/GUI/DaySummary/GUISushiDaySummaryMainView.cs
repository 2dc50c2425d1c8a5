/*
 * Fills the day summary page for one day. It refreshes the common info, turns the day's served
 * dishes into DishInfoData rows using the data archive and the serve service, and shows them in a
 * pool of dish controls. Each control reports a click through SelectTriggered, and the handler
 * highlights only that row and loads its dish into the element list. Rows are created on demand
 * and reused by later Show calls, so the pool only grows.
 */
using System.Collections.Generic;
using Sushi.DataArchive;
using UnityEngine;

namespace Sushi.GUI.DaySummary
{
    /// <summary>
    /// Main page of the day summary: the day's common info and one selectable row per served
    /// dish; the selected dish shows its elements in the element list.
    /// </summary>
    public class GUISushiDaySummaryMainView : MonoBehaviour
    {
        private const string REGULAR_CUSTOMER_LOC_ID = "DLC_Sushi_ordinaryCustomer";
        private const string SPECIAL_CUSTOMER_LOC_ID = "DLC_Sushi_specialCustomer";

        [SerializeField]
        private GUISushiDaySummaryCommonInfo commonInfo;

        [SerializeField]
        private GUISushiDaySummaryDishControl dishControlPrefab;

        [SerializeField]
        private Transform dishControlsParent;

        [SerializeField]
        private GUISushiDishElementList elementList;

        /// <summary>
        /// The pool of instantiated rows. Each row is subscribed once, when it is created, and
        /// unsubscribed in OnDestroy.
        /// </summary>
        private readonly List<GUISushiDaySummaryDishControl> dishControls = new List<GUISushiDaySummaryDishControl>();

        public void Show(int day)
        {
            gameObject.SetActive(true);
            commonInfo.Refresh(day);

            List<DishInfoData> dishes = CollectDishes(Game.CurrentSushiGameService.DataArchive.GetDayData(day));
            // Grows the pool to the dish count: with 3 rows pooled and 5 dishes, two rows are
            // instantiated; with 5 pooled and 3 dishes, none are.
            while (dishControls.Count < dishes.Count)
            {
                GUISushiDaySummaryDishControl control = Instantiate(dishControlPrefab, dishControlsParent);
                control.SelectTriggered += OnDishSelectTriggered;
                dishControls.Add(control);
            }

            // Every pooled row is reset. Rows past the dish count are deactivated but kept, and
            // all rows are deselected so no highlight from an earlier day remains.
            for (int i = 0; i < dishControls.Count; i++)
            {
                bool used = i < dishes.Count;
                dishControls[i].gameObject.SetActive(used);
                dishControls[i].SetSelected(false);
                if (used)
                {
                    dishControls[i].Show(dishes[i]);
                }
            }

            // The first dish is selected by default. With no dishes, the element list is hidden so
            // it does not keep the previous day's elements.
            if (dishes.Count > 0)
            {
                OnDishSelectTriggered(dishControls[0]);
            }
            else if (elementList != null)
            {
                elementList.Hide();
            }
        }

        private void OnDestroy()
        {
            foreach (GUISushiDaySummaryDishControl control in dishControls)
            {
                if (control != null)
                {
                    control.SelectTriggered -= OnDishSelectTriggered;
                }
            }
        }

        private void OnDishSelectTriggered(GUISushiDaySummaryDishControl selected)
        {
            foreach (GUISushiDaySummaryDishControl control in dishControls)
            {
                control.SetSelected(control == selected);
            }

            if (elementList == null)
            {
                return;
            }

            elementList.Show();
            elementList.FillWithData(selected.Data);
            // SelectFirst runs only when the dish has at least one evaluated element.
            if (selected.Data.DishEvaluationData.ElementEvaluationDataCollection.Count > 0)
            {
                elementList.SelectFirst();
            }
        }

        /// <summary>
        /// Orders first, then regular dishes; dishes without a serve result (expired orders) are
        /// left out.
        /// </summary>
        private static List<DishInfoData> CollectDishes(DayData dayData)
        {
            var result = new List<DishInfoData>();
            // A missing day or dish record gives an empty list, and Show then displays a page with
            // no rows.
            if (dayData?.Dishes == null)
            {
                return result;
            }

            SushiDishServeService dishServe = Game.CurrentSushiGameService.DishServe;
            foreach (int orderId in dayData.Dishes.OrderIds)
            {
                if (!dishServe.TryFindOrderDishServeResult(orderId, out OrderDishServeResult serveResult))
                {
                    continue;
                }

                // These defaults are kept when the order record or its set is missing: an empty
                // header id and the generic dish icon.
                string headerLocId = string.Empty;
                Sprite sprite = Game.Configurations.Sushi.Recipes.GenericDishIcon;
                if (Game.CurrentSushiGameService.Orders.TryGetOrderData(orderId, out SushiOrderData orderData) && orderData.Set != null)
                {
                    headerLocId = orderData.Set.LocalizationId;
                    sprite = orderData.Set.SmallIcon;
                }

                int? duration = null;
                if (Game.CurrentSushiGameService.Orders.TryGetOrderDuration(orderId, out float orderDuration))
                {
                    // Mathf.RoundToInt rounds halves to even, so 12.5 seconds shows 12 and 13.5
                    // shows 14.
                    duration = Mathf.RoundToInt(orderDuration);
                }

                // The money reward is cast to int, which drops the fraction (7.9 becomes 7), while
                // durations are rounded.
                result.Add(new DishInfoData(headerLocId, SPECIAL_CUSTOMER_LOC_ID, serveResult.ExpReward,
                    (int)serveResult.MoneyReward, duration, sprite, serveResult.DishEvaluationData));
            }

            foreach (int regularDishId in dayData.Dishes.RegularDishIds)
            {
                if (!dishServe.TryFindRegularDishServeResult(regularDishId, out RegularDishServeResult serveResult))
                {
                    continue;
                }

                // Regular dishes take their name and icon from the serve result and have no
                // duration.
                result.Add(new DishInfoData(serveResult.GetDishLocId(), REGULAR_CUSTOMER_LOC_ID, serveResult.ExpReward,
                    (int)serveResult.MoneyReward, null, serveResult.GetDishSprite(), serveResult.DishEvaluationData));
            }

            return result;
        }
    }
}
