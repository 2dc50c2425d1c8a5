/*
 * Sells perks for the sushi mode at one flat price, perkCost, which defaults to 200, whatever perk
 * is passed. Me casts the shared SkillSystem singleton and is null when that singleton is another
 * kind of skill system.
 */
using CS.GUI;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SushiSkillSystem : SkillSystem
    {
        public static SushiSkillSystem Me => TemporalSingleton<SkillSystem>.Me as SushiSkillSystem;
        [SerializeField] private int perkCost = 200;

        public int GetRequiredPerkPointsForPerk(BasicPerk basicPerk)
        {
            return perkCost;
        }

        public bool CanBuyPerk(BasicPerk basicPerk)
        {
            return Game.CurrentSushiGameService.PlayerStats.PerkPoints >= perkCost;
        }

        /// <summary>
        /// Returns without doing anything when the player cannot afford the perk. Otherwise it
        /// saves the perk ID and unlocks the perk before deducting the points.
        /// </summary>
        public void BuyPerk(BasicPerk basicPerk)
        {
            if(!CanBuyPerk(basicPerk))
                return;
            SaveBoughtPerkID(basicPerk.ID);
            basicPerk.Unlock();
            Game.CurrentSushiGameService.PlayerStats.SubtractPerkPoints(perkCost);
        }
    }
}
