/*
 * Keeps the player level platform stat equal to the sushi player's current level. Init writes it
 * once, so the level from a loaded save is reflected right away. After that, each level-gained
 * event writes the current level again and ignores the value passed in.
 */
using BC.GamingPlatforms;

namespace Sushi.Achievements
{
    public class PlayerLevelAchievementTracker : ISushiAchievementTracker
    {
        private const string PLAYER_LEVEL_ACHIEVEMENT_COUNTER = "DLC_SUSHI_PLAYER_LEVEL_COUNTER";

        public void Init()
        {
            ProgressPlayerLevel();

            Game.CurrentSushiGameService.PlayerStats.LevelGained += PlayerStatsOnLevelGained;
        }

        public void Deinit()
        {
            Game.CurrentSushiGameService.PlayerStats.LevelGained -= PlayerStatsOnLevelGained;
        }

        private void PlayerStatsOnLevelGained(int gainedLevel)
        {
            ProgressPlayerLevel();
        }

        private void ProgressPlayerLevel()
        {
            GamingPlatformManager.StatsAchievements.SetStat(PLAYER_LEVEL_ACHIEVEMENT_COUNTER, Game.CurrentSushiGameService.PlayerStats.CurrentLevel);
        }
    }
}
