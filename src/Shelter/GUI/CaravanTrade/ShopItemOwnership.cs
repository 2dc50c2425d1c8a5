/*
 * Which side holds a shop item in a caravan trade: player, caravan or cart.
 */
namespace Shelter.GUI.CaravanTrade {
    
    public enum ShopItemOwnership {
        
        Player,
        Caravan,
        Cart
    }

}
