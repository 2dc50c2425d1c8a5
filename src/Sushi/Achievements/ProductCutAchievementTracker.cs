/*
 * Adds to the sashimi specialist counter whenever the sushi cut strategy reports a cut whose
 * resulting product is configured as a sashimi cut. The stat grows by the number of pieces
 * produced, so a cut that yields 4 sashimi pieces adds 4.
 */
using BC.GamingPlatforms;

namespace Sushi.Achievements
{
    public class ProductCutAchievementTracker : ISushiAchievementTracker
    {
        private const string SASHIMI_SPECIALIST_ACHIEVEMENT_COUNTER = "DLC_SUSHI_SASHIMI_SPECIALIST_COUNTER";

        public void Init()
        {
            SushiCutStrategy.ProductCut += SushiCutStrategyOnProductCut;
        }

        public void Deinit()
        {
            SushiCutStrategy.ProductCut -= SushiCutStrategyOnProductCut;
        }

        private void SushiCutStrategyOnProductCut(int sourceProductId, int destinationProductId, int destinationProductCount)
        {
            if (Game.Configurations.Sushi.SushiCutProducts.IsSashimiCut(destinationProductId))
            {
                GamingPlatformManager.StatsAchievements.IncrementStatForAchievements(SASHIMI_SPECIALIST_ACHIEVEMENT_COUNTER, destinationProductCount);
            }
        }
    }
}
