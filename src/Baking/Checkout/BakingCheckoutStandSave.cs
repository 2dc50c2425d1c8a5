/*
 * Save record for the checkout stand that keeps only its level and reapplies it after loading.
 */
using System.Collections.Generic;

namespace Baking.Checkout
{
    class BakingCheckoutStandSave : ISavePack
    {

        public int savedLevel;
        public static BakingCheckoutStandSave Set(BakingCheckoutStand stand)
        {
            return new BakingCheckoutStandSave()
            {
                savedLevel = stand.Level
            };
        }

        /// <summary>
        /// Looks up the registered stand and upgrades it to the saved level; does nothing if no
        /// stand is registered.
        /// </summary>
        public void AfterLoad()
        {
            BakingCheckoutStand stand = Game.KitchenServices?.ObjectContainer?.GetObject<BakingCheckoutStand>();
            if (stand == null)
                return;
            stand.Upgrade(savedLevel);
        }

        public void BeforeSave()
        {
        }

        /// <summary>
        /// Reports no binary data.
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
    }
}
