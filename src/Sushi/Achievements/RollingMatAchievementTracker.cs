/*
 * Adds one to the maki master counter for every maki rolled on any rolling mat present in the
 * kitchen when Init runs. Those mats are kept so that Deinit can remove the handler from exactly
 * the same objects before clearing the list.
 */
using System.Collections.Generic;
using BC.GamingPlatforms;

namespace Sushi.Achievements
{
    public class RollingMatAchievementTracker : ISushiAchievementTracker
    {
        private const string MAKI_MASTER_ACHIEVEMENT_COUNTER = "DLC_SUSHI_MAKI_MASTER_COUNTER";

        private List<RollingMat> rollingMats;

        public void Init()
        {
            rollingMats = Game.KitchenServices.ObjectContainer.GetObjects<RollingMat>();
            rollingMats.ForEach(x => x.MakiRolled += RollingMatOnMakiRolled);
        }

        public void Deinit()
        {
            rollingMats.ForEach(x => x.MakiRolled -= RollingMatOnMakiRolled);
            rollingMats.Clear();
        }

        private void RollingMatOnMakiRolled()
        {
            GamingPlatformManager.StatsAchievements.IncrementStatForAchievements(MAKI_MASTER_ACHIEVEMENT_COUNTER, 1);
        }
    }
}
