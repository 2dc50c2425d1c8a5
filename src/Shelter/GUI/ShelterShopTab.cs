/*
 * Tabs of the shelter shop: products, liquids, spices and a misc tab.
 */
using Shelter.Tutorial;
using Sushi;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Shelter.GUI {
    public enum ShelterShopTab {
        Products,
        Liquids,
        Spices,
        Misc
    }
}
