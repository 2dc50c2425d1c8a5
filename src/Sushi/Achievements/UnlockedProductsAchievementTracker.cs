/*
 * Unlocks the fish fanatic achievement once every fish product listed in the sushi progression
 * configuration is unlocked. It checks once on Init and again on every product unlock event, and
 * does nothing in sandbox mode.
 */
using BC.GamingPlatforms;
using Sushi.Configuration;
using LanleTix;

namespace Sushi.Achievements
{
	public class UnlockedProductsAchievementTracker : ISushiAchievementTracker
	{
		private const string FISH_FANATIC_ACHIEVEMENT_KEY = "DLC_SUSHI_FISH_FANATIC";

		private ProductsManager observedProductsManager;

		public void Init()
		{
			TryUnlockAllFishUnlocked();

			// The manager is stored so that Deinit unsubscribes from the same object it subscribed
			// to.
			observedProductsManager = ProductsManager.Me;
			observedProductsManager.ProductUnlocked += ProductsManagerOnProductUnlocked;
		}

		public void Deinit()
		{
			observedProductsManager.ProductUnlocked -= ProductsManagerOnProductUnlocked;
		}

		private void ProductsManagerOnProductUnlocked(int productId)
		{
			TryUnlockAllFishUnlocked();
		}

		private void TryUnlockAllFishUnlocked()
		{
			if (GameManager.Me.IsSandboxMode)
			{
				return;
			}

			SushiProgressionConfiguration sushiProgressionConfiguration = Game.Configurations.Sushi.Progression;
			// The first locked fish product ends the check; an empty fish list unlocks the
			// achievement straight away.
			foreach (int fishProductId in sushiProgressionConfiguration.FishProductIds)
			{
				if (!ProductsManager.Me.IsProductUnlocked(fishProductId))
				{
					return;
				}
			}

			GamingPlatformManager.StatsAchievements.UnlockAchievement(FISH_FANATIC_ACHIEVEMENT_KEY);
		}
	}
}
