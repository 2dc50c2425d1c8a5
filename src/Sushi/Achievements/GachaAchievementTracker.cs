/*
 * Asks the platform to unlock the gacha rookie achievement on every gacha-played event raised
 * between Init and Deinit, so the unlock request is repeated on each play.
 */
using BC.GamingPlatforms;

namespace Sushi.Achievements
{
    public class GachaAchievementTracker : ISushiAchievementTracker
    {
        private const string GACHA_ROOKIE_ACHIEVEMENT_KEY = "DLC_SUSHI_GACHA_ROOKIE";

        public void Init()
        {
            Game.CurrentSushiGameService.PlayerStats.GachaPlayed += PlayerStatsOnGachaPlayed;
        }

        public void Deinit()
        {
            Game.CurrentSushiGameService.PlayerStats.GachaPlayed -= PlayerStatsOnGachaPlayed;
        }

        private void PlayerStatsOnGachaPlayed()
        {
            GamingPlatformManager.StatsAchievements.UnlockAchievement(GACHA_ROOKIE_ACHIEVEMENT_KEY);
        }
    }
}
