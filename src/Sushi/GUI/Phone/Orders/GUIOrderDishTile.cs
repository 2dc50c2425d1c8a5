/*
 * Archive tile for one order outcome, filled from OrderDishTileData by the scroll view. It shows
 * the info button only when the data carries a serve result, and clicks go to the data's
 * ShowDetails. Rewards, rating and either the completion time or an expired label are written on
 * every apply.
 */
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Orders
{
    public class GUIOrderDishTile : GUIArchiveDishTile<OrderDishTileData>
    {
        [UnityEngine.SerializeField] private AutoLocalizedTextMeshProUGUI timeLabel;

        protected override void Awake()
        {
            base.Awake();
            
            infoButton.onClick.AddListener(ShowDetails);
        }

        private void ShowDetails()
        {
            Data.ShowDetails();
        }

        protected override void ApplyValues(int index, OrderDishTileData data)
        {
            infoButton.gameObject.SetActive(data.CanShowDetails);
            
            titleLabel.text = data.TitleLocId;
            xpRewardLabel.text = data.RewardedXp.ToString();
            moneyRewardLabel.text = data.RewardedCash.ToString();
            // Expired orders are built with an order time of -1, so a negative time shows a
            // localization key instead of a formatted time. The same tile can show either kind of
            // entry, so both branches set LocalizeText.
            if (data.OrderTime >= 0.0)
            {
                timeLabel.LocalizeText = false;
                timeLabel.text = GUIOrderTile.FormatTime(data.OrderTime);
            }
            else
            {
                timeLabel.LocalizeText = true;
                timeLabel.text = "DLC_Sushi_Orders_Expired";
            }
            dishRating.Show(data.Rating);
        }
    }
}
