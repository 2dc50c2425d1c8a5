/*
 * Kinds of object a shop purchase can target; ShopItemDescription stores one of these in its Type
 * field.
 */
namespace CS.Quests {
    public enum QIBuyTarget
    {
        Product,
        Container,
        Tool,
        DummyMovable
    }
}
