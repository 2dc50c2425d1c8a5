/*
 * Base asset for quest rewards. Subclasses supply a localization key, apply the reward through
 * Apply, and describe it for display as a list of TileData. Each TileData is an immutable triple
 * of icon, reward type key and detail key.
 */
using UnityEngine;

namespace Configuration
{
    public abstract class QuestRewardNode : ScriptableObject
    {
        public abstract string LocId { get; }

        public abstract void Apply();

        public abstract System.Collections.Generic.List<TileData> GetRewardTiles();

        public class TileData
        {
            public Sprite Icon { get; }
            public string RewardTypeLocId { get; }
            public string RewardDetailsLocId { get; }

            public TileData(Sprite icon, string rewardTypeLocId, string rewardDetailsLocId)
            {
                Icon = icon;
                RewardTypeLocId = rewardTypeLocId;
                RewardDetailsLocId = rewardDetailsLocId;
            }
        }
    }
}
