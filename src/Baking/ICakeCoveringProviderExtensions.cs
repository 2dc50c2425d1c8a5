/*
 * Checks whether the player's cash covers the price of the provider's current covering, looked up
 * by the original definition's ID in the products price table; with no covering, it returns false.
 */
using WI;

namespace Baking
{
    public static class ICakeCoveringProviderExtensions
    {
        public static bool HasPlayerEnoughMoneyToBuy(this ICakeCoveringProvider provider)
        {
            if (provider.GetCakeCoveringDefinitionInstance() == null)
                return false;

            return PlayerStats.Me.Cash >= Game.Configurations.Common.Prices.GetPrice(provider.GetCakeCoveringDefinitionInstance().OriginalDefinition.ID, AssetBundleType.PRODUCTS);
        }
    }
}
