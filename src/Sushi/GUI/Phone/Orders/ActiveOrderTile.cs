/*
 * Supplies the data object and the view for a tile that shows an accepted order. The data object
 * holds the order id, reward and title key, and forwards info and reroll requests. The tile wires
 * its buttons to that data. It shows the reroll button only while the order manager reports that
 * the order can be rerolled, and it rechecks this every frame so the button appears or disappears
 * without a new Show call. Gamepad input invokes the same button click handlers, so mouse and
 * joystick share one path.
 */
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Orders
{
    public class ActiveOrderTileData : OrderTileData
    {
        public int Reward { get; }
        public string TitleLocId { get; }
        /// <summary>
        /// The callback receives this tile's order id. If it is null, ShowInfo does nothing.
        /// </summary>
        private System.Action<int> ShowInfoAction { get; }

        public ActiveOrderTileData(int orderId, int reward, string titleLocId, System.Action<int> showInfoAction) : base(orderId)
        {
            Reward = reward;
            TitleLocId = titleLocId;
            ShowInfoAction = showInfoAction;
        }
        
        public void ShowInfo()
        {
            ShowInfoAction?.Invoke(OrderId);
        }

        public void RerollOrder()
        {
            // Rerolling goes straight to the current game's order manager rather than through a
            // constructor callback.
            Game.CurrentSushiGameService.Orders.RerollOrder(OrderId);
        }

        public bool CanReroll()
        {
            return Game.CurrentSushiGameService.Orders.CanRerollOrder(OrderId);
        }
    }
    
    public class GUIActiveOrderTile : GUIOrderTile<ActiveOrderTileData>
    {
        [UnityEngine.SerializeField] private Button infoButton;
        [UnityEngine.SerializeField] private Button rerollButton;
        [UnityEngine.SerializeField] private AutoLocalizedTextMeshProUGUI titleLabel;
        [UnityEngine.SerializeField] private TMPro.TMP_Text rewardLabel;

        private void Awake()
        {
            infoButton.onClick.AddListener(OnInfoButtonClicked);
            rerollButton.onClick.AddListener(OnRerollButtonClicked);
        }

        private void OnRerollButtonClicked()
        {
            Data.RerollOrder();
        }

        private void OnInfoButtonClicked()
        {
            Data.ShowInfo();
        }

        protected override void ApplyData(ActiveOrderTileData data)
        {
            titleLabel.text = data.TitleLocId;
            rewardLabel.text = data.Reward.ToString();
            
            // The reroll button's visibility is set here when data is applied. Update keeps it
            // current afterwards.
            rerollButton.gameObject.SetActive(data.CanReroll());
        }

        protected override void Update()
        {
            base.Update();
            // CanReroll is queried live because reroll availability can change while the tile
            // stays shown. Comparing first means SetActive is only called when the state actually
            // differs.
            if (rerollButton.gameObject.activeSelf != Data.CanReroll())
            {
                rerollButton.gameObject.SetActive(Data.CanReroll());
            }
        }

        public override void HandleJoystickInput()
        {
            if (Game.Input.UIAccept.GetButtonDown(true, "DLC_CC_show_details"))
            {
                infoButton.onClick.Invoke();
            }
            
            // The reroll input is honored only while the reroll button is visible, so a hidden
            // button cannot be triggered from the gamepad.
            if (rerollButton.gameObject.activeSelf && Game.Input.UIAccept2.GetButtonDown(true, "DLC_Sushi_Orders_Input_Reroll"))
            {
                rerollButton.onClick.Invoke();
            }
        }
    }
}
