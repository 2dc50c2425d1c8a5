/*
 * Quest reward asset whose Apply unlocks the endgame through the current shelter game's lore
 * service. It has no localization key and returns an empty tile list.
 */
using UnityEngine;

namespace Configuration
{
    using Shelter;
    using System.Collections.Generic;

    [CreateAssetMenu(fileName = "EndgameUnlock", menuName = "Shelter/Quest Reward/Endgame Unlock")]
    public class EndgameUnlockRewardNode : QuestRewardNode
    {
        public override string LocId => string.Empty;

        public override void Apply()
        {
            Game.CurrentShelterGameService.Lore.UnlockEndgame();
        }

        public override List<TileData> GetRewardTiles()
        {
            return new List<TileData>();
        }
    }
}
