/*
 * Tile for an offered order that has not been accepted. Its accept button, or the gamepad accept
 * input while the tile is selected, calls the accept callback in its data with the order id.
 * ApplyData has nothing to fill in beyond the base time display.
 */
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Orders
{
    public class GUIPendingOrderTile : GUIOrderTile<PendingOrderTileData>
    {
        [UnityEngine.SerializeField] private Button acceptButton;

        private void Awake()
        {
            acceptButton.onClick.AddListener(OnAccept);
        }

        private void OnAccept()
        {
            Data.InvokeAccept();
        }

        protected override void ApplyData(PendingOrderTileData data)
        {
        }

        public override void HandleJoystickInput()
        {
            if (Game.Input.UIAccept.GetButtonDown(true, "DLC_CC_order_accept"))
            {
                acceptButton.onClick.Invoke();
            }
        }
    }
}
