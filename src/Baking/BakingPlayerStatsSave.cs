/*
 * Serializable snapshot of BakingPlayerStats for the save system. Set copies the values out,
 * AfterLoad pushes them back through SetDataFromSave, and the binary hooks report no binary
 * payload.
 */
using System;
using System.Collections.Generic;

namespace Baking
{
    [Serializable]
    public class BakingPlayerStatsSave : ISavePack
    {
        public int likePoints;
        public int perkPoints;
        public int currentDayInitialPerkPointsValue;
        public Dictionary<SocialReactionType, Dictionary<SocialReactionSource, int>> socialReactionsGained;
        public bool IsWinner;
        public int rankingPositionAtDayStart;

        public ISavePack Set(BakingPlayerStats stats)
        {
            likePoints = stats.LikePoints;
            perkPoints = stats.PerkPoints;
            currentDayInitialPerkPointsValue = stats.CurrentDayInitialPerkPointsValue;
            socialReactionsGained = new Dictionary<SocialReactionType, Dictionary<SocialReactionSource, int>>();
            IsWinner = stats.IsWinner;
            rankingPositionAtDayStart = stats.RankingPositionAtDayStart;

            // Copies only the outer dictionary; the per-source dictionaries are the same instances
            // the stats object holds.
            foreach (var keyval in stats.GatheredSocialReactions)
            {
                socialReactionsGained.Add(keyval.Key, keyval.Value);
            }

            return this;
        }

        public void AfterLoad()
        {
            // Does nothing when the baking service or its player stats are absent.
            Game.Services.GetService<BakingService>()?.PlayerStats?.SetDataFromSave(this);
        }

        public void BeforeSave()
        {
        }

        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            // Returning false with a null buffer means this pack stores no binary data.
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
    }
}
