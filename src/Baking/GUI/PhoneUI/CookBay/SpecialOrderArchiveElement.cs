/*
 * Fills an archived special order row with the base order fields, a completed or cancelled status
 * with matching colours, the rewards and scores stored for the order at checkout, and a count for
 * each social reaction type. Scores are turned into localization ids through a serialized table of
 * inclusive grade ranges. Each reaction badge is hidden when its count is zero. Which panels
 * appear depends on whether the cake was delivered, not on the archive state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using TMPro;
using Baking.GameplayFlow;

namespace Baking.GUI.PhoneUI.CookBay
{
    public class SpecialOrderArchiveElement : SpecialOrderElementBase
    {
        /// <summary>
        /// One serialized reaction badge, matched to the checkout data by its reaction type.
        /// </summary>
        [Serializable] private class ReactionInfo
        {
            [SerializeField] private SocialReactionType reactionType;
            [SerializeField] private GameObject parentObject;
            [SerializeField] private Text pointsLabel;

            public SocialReactionType ReactionType => reactionType;

            public void SetData(int reactionCount)
            {
                // A count of zero or less hides the badge.
                parentObject.SetActive(reactionCount > 0);
                pointsLabel.text = reactionCount.ToString();
            }
        }

        [Serializable] private class OrderGradeLocID
        {
            [Serializable] private struct MinMaxRange
            {
                public int Min;
                public int Max;
            }

            [Serializable] private struct OrderGradeRangeToLocID
            {
                public MinMaxRange MinMax;
                public string LocID;
            }

            [SerializeField] private List<OrderGradeRangeToLocID> rangeToLocIDLst;

            /// <summary>
            /// Returns the id of the first range whose inclusive bounds contain the grade, or an
            /// empty string when none does. With ranges 0–49 and 50–100, a grade of 49.5 falls in
            /// the gap and yields an empty string. For overlapping ranges, list order decides.
            /// </summary>
            public string GetLocID(float grade)
            {
                foreach (OrderGradeRangeToLocID orderGradeRangeToLocID in rangeToLocIDLst)
                {
                    var orderGradeRange = orderGradeRangeToLocID;
                    if (grade < orderGradeRange.MinMax.Min || grade > orderGradeRange.MinMax.Max) continue;
                    return orderGradeRange.LocID;
                }

                return string.Empty;
            }
        }

        [SerializeField] private Image frame;

        [SerializeField] private AutoLocalizedTextMeshProUGUI statusText;

        [SerializeField] private TextMeshProUGUI bucksReward;
        [SerializeField] private TextMeshProUGUI bpReward;
        [SerializeField] private TextMeshProUGUI ppReward;
        [SerializeField] private GUIStylesheet colors;

        [SerializeField] string orderCompletedLocID = "DLC_CC_order_completed";
        [SerializeField] string orderFailedLocID = "DLC_CC_order_canceled";

        [SerializeField] GameObject orderGradePanel;
        [SerializeField] AutoLocalizedTextMeshProUGUI orderGradeLabel;
        [SerializeField] GameObject bakingQualityPanel;
        [SerializeField] AutoLocalizedTextMeshProUGUI bakingQualityLabel;

        [SerializeField] GameObject failedOrderCustomerPanel;

        [SerializeField] List<ReactionInfo> reactionInfos;

        [SerializeField] OrderGradeLocID orderGradeLocIDs;

        public void SetData(IBakingSpecialOrderRead order, [CanBeNull] Action onShowInfoAction)
        {
            base.SetData(order, onShowInfoAction);

            // Any archive state other than Completed is shown as failed.
            bool completed = order.ArchiveState == SpecialOrderArchiveState.Completed;

            if (completed)
            {
                SetOrderCompleted();
            }
            else
            {
                SetOrderFailed();
            }

            BakingSpecialOrderCheckoutData checkoutData = Game.Services.GetService<BakingService>().SpecialOrders.FindSpecialOrderCheckoutData(order.OrderUniqueID);
            bucksReward.text = checkoutData.OrderBakeBucks.ToString();
            // Only the bake bucks reward is always shown. The bp label is always hidden, and perk
            // points appear only for a completed order that earned more than zero.
            bpReward.gameObject.SetActive(false);
            ppReward.gameObject.SetActive(checkoutData.OrderPerkPoints > 0 && completed);
            ppReward.text = checkoutData.OrderPerkPoints.ToString(); 

            // A delivered cake shows the grade and quality panels. Otherwise the failed-customer
            // panel takes their place, regardless of the completed flag.
            orderGradePanel.SetActive(checkoutData.CakeDelivered);
            bakingQualityPanel.SetActive(checkoutData.CakeDelivered);
            failedOrderCustomerPanel.SetActive(!checkoutData.CakeDelivered);

            // Both scores go through the same range table.
            orderGradeLabel.text = orderGradeLocIDs.GetLocID(checkoutData.OrderCakeCustomerScore);
            bakingQualityLabel.text = orderGradeLocIDs.GetLocID(checkoutData.OrderCakeBaseScore);

            foreach (ReactionInfo reactionInfo in reactionInfos)
            {
                // A reaction type missing from the dictionary leaves the count at 0, which hides
                // its badge.
                checkoutData.OrderReactions.TryGetValue(reactionInfo.ReactionType, out int count);
                reactionInfo.SetData(count);
            }
        }

        private void SetOrderFailed()
        {
            frame.color = colors.errorColor;
            statusText.color = colors.errorColor;
            statusText.text = orderFailedLocID;
        }

        private void SetOrderCompleted()
        {
            frame.color = colors.highlightColor;
            statusText.color = colors.highlightColor;
            statusText.text = orderCompletedLocID;
        }
    }
}
