/*
 * Quest reward asset that unlocks one story item through the current shelter game's lore service.
 * It shows a single tile built from the configured icon and localization key.
 */
using UnityEngine;

namespace Configuration
{
    using Shelter;
    using System.Collections.Generic;

    [CreateAssetMenu(fileName = "StoryItem", menuName = "Shelter/Quest Reward/Story Item")]
    public class StoryItemRewardNode : QuestRewardNode
    {
        [SerializeField] private StoryItem storyItem;
        [SerializeField] private Sprite icon;
        [SerializeField] private string locId;

        public override string LocId => locId;

        public override void Apply()
        {
            Game.CurrentShelterGameService.Lore.UnlockStoryItem(storyItem);
        }

        public override List<TileData> GetRewardTiles()
        {
            return new List<TileData>(1)
            {
                new TileData(icon, "shelter_rewardType_storyItem", LocId)
            };
        }
    }
}
