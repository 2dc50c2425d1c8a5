/*
 * Outcome of a gacha draw: nothing, an unlock or an upgrade.
 */
namespace Sushi {
    public enum GachaResultType {
        None, Unlock, Upgrade
    }
}
