/*
 * Captures a deep-fryer basket's position state, lid state, global ID and per-slot dough saves so
 * they can be serialized and later applied to the live basket. The constructor snapshots a basket.
 * After everything is loaded, HandleAfterLoadAll finds the basket objects in the kitchen object
 * container and hands this save to each one whose GlobalID matches. The binary hooks and the
 * before-save/after-load hooks do nothing, so the saved state lives in the public serialized
 * fields.
 */
using System.Collections.Generic;

namespace Baking
{
    [System.Serializable]
    public class BakingDeepFryerBasketSave : ISavePack, ILoadActionsHandler
    {
        public int deepFryerBasketGlobalID;
        public BakingDeepFryerBasket.BasketState basketState;
        public BakingDeepFryerBasket.BasketCoverState basketCoverState;
        public List<BakingFormDoughSlotSave> bakingFormDoughSlotSaves = new List<BakingFormDoughSlotSave>();

        public BakingDeepFryerBasketSave() { }
        public BakingDeepFryerBasketSave(BakingDeepFryerBasket.BasketState basketState, BakingDeepFryerBasket.BasketCoverState basketCoverState, int deepFryerBasketID, List<BakingFormDoughSlot> doughSlots)
        {
            // An in-progress movement is stored as its destination (MovingDown becomes Down,
            // MovingUp becomes Up), so a loaded basket starts at rest instead of mid-animation.
            if (basketState == BakingDeepFryerBasket.BasketState.MovingDown)
                basketState = BakingDeepFryerBasket.BasketState.Down;
            else if (basketState == BakingDeepFryerBasket.BasketState.MovingUp)
                basketState = BakingDeepFryerBasket.BasketState.Up;
            // The lid's transitional states are collapsed the same way: Closing is saved as Closed
            // and Opening as Opened.
            if (basketCoverState == BakingDeepFryerBasket.BasketCoverState.Closing)
                basketCoverState = BakingDeepFryerBasket.BasketCoverState.Closed;
            else if (basketCoverState == BakingDeepFryerBasket.BasketCoverState.Opening)
                basketCoverState = BakingDeepFryerBasket.BasketCoverState.Opened;

            this.deepFryerBasketGlobalID = deepFryerBasketID;
            this.basketState = basketState;
            this.basketCoverState = basketCoverState;

            // One slot save is made per dough slot, in the list's order.
            foreach (BakingFormDoughSlot doughSlot in doughSlots)
                this.bakingFormDoughSlotSaves.Add(new BakingFormDoughSlotSave(doughSlot));
        }

        /// <summary>
        /// Reports no binary payload: data is null, id is int.MinValue, and false is returned.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }

        public void BeforeSave()
        {
        }

        public void AfterLoad()
        {
        }

        public virtual void HandleAfterLoadAll()
        {
            // Does nothing when the kitchen services or their object container are not available.
            if (Game.KitchenServices?.ObjectContainer == null) return;

            var fryerBaskets = Game.KitchenServices.ObjectContainer.GetObjects<BakingDeepFryerBasket>(false);
            foreach (BakingDeepFryerBasket basket in fryerBaskets)
            {
                if (basket.GlobalID != this.deepFryerBasketGlobalID)
                    continue;

                basket.ApplySave(this);
            }
        }
    }
}
