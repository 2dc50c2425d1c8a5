/*
 * Adds one to the nigiri master platform counter each time a product is placed on a nigiri at any
 * nigiri creation stand present in the kitchen when Init runs. The stands are collected once at
 * Init. Deinit unhooks that same list and then clears it.
 */
using System.Collections.Generic;
using BC.GamingPlatforms;

namespace Sushi.Achievements
{
    public class NigiriStandAchievementTracker : ISushiAchievementTracker
    {
        private const string NIGIRI_MASTER_ACHIEVEMENT_COUNTER = "DLC_SUSHI_NIGIRI_MASTER_COUNTER";

        private List<NigiriCreationStand> nigiriCreationStands;

        public void Init()
        {
            nigiriCreationStands = Game.KitchenServices.ObjectContainer.GetObjects<NigiriCreationStand>();
            nigiriCreationStands.ForEach(x => x.ProductPlacedOnNigiri += NigiriCreationStandOnProductPlacedOnNigiri);
        }

        public void Deinit()
        {
            nigiriCreationStands.ForEach(x => x.ProductPlacedOnNigiri -= NigiriCreationStandOnProductPlacedOnNigiri);
            nigiriCreationStands.Clear();
        }

        private void NigiriCreationStandOnProductPlacedOnNigiri(Nigiri nigiri)
        {
            GamingPlatformManager.StatsAchievements.IncrementStatForAchievements(NIGIRI_MASTER_ACHIEVEMENT_COUNTER, 1);
        }
    }
}
