/*
 * Serializable description of a purchase: the kind of target, a list of acceptable ids, and a
 * quantity.
 */
using System.Collections.Generic;

namespace CS.Quests {
    [System.Serializable]
    public struct ShopItemDescription {
        public QIBuyTarget Type;
        public List<int> AcceptableIds;
        public int Quantity;
    }
}
