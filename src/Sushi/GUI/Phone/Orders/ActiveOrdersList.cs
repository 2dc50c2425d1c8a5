/*
 * Shows incoming orders on a fixed pool of pre-placed tiles, split into active and pending tiles.
 * Init stores the two callbacks, gathers both pools into one list and hides every tile, so tile
 * data built before Init would carry null callbacks. AddActive and AddPending each take the first
 * tile that holds no order, move it to the end of its parent's children, show it with freshly
 * built data and raise a counter. The matching Remove methods hide the tile holding that order id
 * and lower the counter, and IsEmpty and the capacity guards read only those counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi.GUI.Phone.Orders
{
    [Serializable]
    public class ActiveOrdersList
    {
        [SerializeField] private List<GUIActiveOrderTile> activeTiles;
        [SerializeField] private List<GUIPendingOrderTile> pendingTiles;

        /// <summary>
        /// Reads the two counters only, so it is true only while every Add has been balanced by a
        /// Remove or a Clear.
        /// </summary>
        public bool IsEmpty => activeTileCount == 0 && pendingTileCount == 0;

        /// <summary>
        /// Filled once in Init from both serialized pools and read only by GetDefaultToSelect.
        /// </summary>
        private readonly List<GUIOrderTile> tileObjects = new List<GUIOrderTile>();

        private Action<int> acceptOrderAction;

        private Action<int> showOrderInfoAction;

        private int activeTileCount;
        private int pendingTileCount;

        public void Init(Action<int> acceptOrderAction, Action<int> showOrderInfoAction)
        {
            this.acceptOrderAction = acceptOrderAction;
            this.showOrderInfoAction = showOrderInfoAction;

            tileObjects.AddRange(activeTiles);
            tileObjects.AddRange(pendingTiles);

            // Resets both counters and hides every tile, so the list starts empty.
            Clear();
        }

        /// <summary>
        /// Picks the visible tile that comes first among its siblings and returns null when no tile
        /// is visible. For example, visible tiles at sibling indices 3 and 1 give the one at index
        /// 1.
        /// </summary>
        public GameObject GetDefaultToSelect()
        {
            // Starting at int.MaxValue lets the first visible tile always win the comparison.
            int index = Int32.MaxValue;
            GameObject toSelect = null;

            foreach (GUIOrderTile orderTile in tileObjects)
            {
                int currentIndex = orderTile.transform.GetSiblingIndex();
                if (orderTile.gameObject.activeSelf && currentIndex < index)
                {
                    toSelect = orderTile.gameObject;
                    index = currentIndex;
                }
            }

            return toSelect;
        }

        public void Clear()
        {
            pendingTileCount = 0;
            activeTileCount = 0;

            for (int i = 0; i < pendingTiles.Count; i++)
            {
                pendingTiles[i].Hide();
            }

            for (int i = 0; i < activeTiles.Count; i++)
            {
                activeTiles[i].Hide();
            }
        }

        public void AddActive(int orderId)
        {
            // Guards pool capacity. With 3 active tiles and a count of 3, the order is logged as
            // an error and not shown.
            if (activeTileCount >= activeTiles.Count)
            {
                Debug.LogError("Invalid state!");
                return;
            }

            GUIActiveOrderTile activeTile = GetFreeTile(activeTiles);
            // The newest tile goes last among its parent's children, which also places it last for
            // GetDefaultToSelect.
            activeTile.transform.SetAsLastSibling();

            activeTile.Show(CreateActiveOrderData(orderId));

            activeTileCount++;
        }

        public void AddPending(int orderId)
        {
            if (pendingTileCount >= pendingTiles.Count)
            {
                Debug.LogError("Invalid state!");
                return;
            }

            GUIPendingOrderTile pendingTile = GetFreeTile(pendingTiles);
            pendingTile.transform.SetAsLastSibling();

            pendingTile.Show(CreatePendingOrderData(orderId));

            pendingTileCount++;
        }

        public void RemoveActive(int orderId)
        {
            if (!HasTile(activeTiles, orderId))
            {
                return;
            }

            Remove(activeTiles, orderId);
            // The count drops only when a tile held this order id.
            activeTileCount--;
        }

        public void RemovePending(int orderId)
        {
            // An unknown id returns early, so the counter is not lowered for an order that has no
            // tile.
            if (!HasTile(pendingTiles, orderId))
            {
                return;
            }

            Remove(pendingTiles, orderId);
            pendingTileCount--;
        }

        /// <summary>
        /// HasOrder is checked first, so an empty tile whose OrderId still holds an old value never
        /// matches.
        /// </summary>
        private bool HasTile(IReadOnlyList<GUIOrderTile> list, int orderId)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].HasOrder && list[i].OrderId == orderId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hides only the first tile that matches, so a duplicate id needs a second call.
        /// </summary>
        private void Remove(IReadOnlyList<GUIOrderTile> list, int orderId)
        {
            for (int i = 0; i < list.Count; i++)
            {
                GUIOrderTile tile = list[i];
                if (tile.HasOrder && tile.OrderId == orderId)
                {
                    tile.Hide();
                    return;
                }
            }
        }

        /// <summary>
        /// The generic parameter hands the caller back the concrete tile type; returns null when
        /// every tile holds an order.
        /// </summary>
        private T GetFreeTile<T>(IReadOnlyList<T> list) where T : GUIOrderTile
        {
            for (int i = 0; i < list.Count; i++)
            {
                T tile = list[i];
                if (!tile.HasOrder)
                {
                    return tile;
                }
            }

            return default(T);
        }

        private ActiveOrderTileData CreateActiveOrderData(int orderId)
        {
            SushiOrderData orderData;
            // The boolean result is not checked, and the reward is computed from orderData.Set
            // either way.
            Game.CurrentSushiGameService.Orders.TryGetOrderData(orderId, out orderData);
            float reward = SushiDishMoneyMethods.CalculateReward(orderData.Set);

            // The float reward is truncated toward zero, so 12.9 is shown as 12.
            return new ActiveOrderTileData(orderId, (int)reward, orderData.Set.LocalizationId, showOrderInfoAction);
        }

        private PendingOrderTileData CreatePendingOrderData(int orderId)
        {
            return new PendingOrderTileData(orderId, acceptOrderAction);
        }
    }
}
