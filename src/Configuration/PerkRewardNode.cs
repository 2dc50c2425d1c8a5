/*
 * Quest reward asset that unlocks one perk, found by perkId through SkillSystem's static lookup.
 * If the id resolves to nothing, the localization key is empty and the tile icon is null.
 */
namespace Configuration
{
    using System.Collections.Generic;
    using Shelter;
    using UnityEngine;

    [CreateAssetMenu(fileName = "PerkUnlock", menuName = "Shelter/Quest Reward/Perk Unlock")]
    public class PerkRewardNode : QuestRewardNode
    {
        [SerializeField] private int perkId;

        public override string LocId => Perk?.LocalizationKey ?? string.Empty;

        /// <summary>
        /// Looks the perk up again on every access and yields null for an unknown id.
        /// </summary>
        private BasicPerk Perk =>
            SkillSystem.TryGetPerkStatic(perkId, out BasicPerk perk) ? perk : null;

        public override void Apply()
        {
            if (!SkillSystem.TryGetPerkStatic(perkId, out BasicPerk perk))
            {
                // Logs with this asset as the context object, then returns before anything is
                // saved. An unknown id therefore leaves no bought-perk record.
                Debug.LogError($"Perk not found! Id: {perkId}", this);
                return;
            }

            // The id is recorded as bought on the SkillSystem instance before the perk itself is
            // unlocked.
            SkillSystem.Me.SaveBoughtPerkID(perkId);
            perk.Unlock();
        }

        public override List<TileData> GetRewardTiles()
        {
            return new List<TileData>(1)
            {
                new TileData(Perk?.Icon, "shelter_rewardType_perk", LocId)
            };
        }
    }
}
