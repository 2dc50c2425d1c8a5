/*
 * Item rarities, from Unknown and Common up to Legendary.
 */
namespace Sushi {
    public enum Rarity {
        Unknown, Common, Rare, Epic, Legendary
    }

}
