/*
 * Extends the skill system for pizza mode. It exposes only perks that have an entry in
 * perkDataCollection, along with their icons and super flag. In pizza sandbox, perk ownership and
 * availability follow each perk's EnabledInSandbox setting instead of purchase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class PizzaSkillSystem : SkillSystem
    {
        [Serializable]
        private class PerkData
        {
            [SerializeField] BasicPerk targetPerk;
            [SerializeField] Sprite perkIcon;
            [SerializeField] bool superPerk;

            public BasicPerk TargetPerk => targetPerk;
            public Sprite PerkIcon => perkIcon;
            public bool IsSuper => superPerk;
        }

        [SerializeField] List<PerkData> perkDataCollection;

        /// <summary>
        /// Null when the shared skill system instance is not a PizzaSkillSystem.
        /// </summary>
        public static PizzaSkillSystem Me => TemporalSingleton<SkillSystem>.Me as PizzaSkillSystem;

        /// <summary>
        /// In pizza sandbox, a perk with data counts as bought exactly when it is enabled for
        /// sandbox. Perks without data fall back to the base check.
        /// </summary>
        public override bool IsPerkBought(int perkID)
        {
            if (GameManager.Me.GameState.HasFlag(GameState.PizzaSandbox) && TryGetPerk(perkID, out var perk))
            {
                return perk.EnabledInSandbox;
            }
            return base.IsPerkBought(perkID);
        }

        public Sprite GetPerkSprite(BasicPerk basicPerk)
        {
            return FindPerkData(basicPerk)?.PerkIcon;
        }

        public bool TryGetPerk(int id, out BasicPerk perk)
        {
            perk = FindPerkData(id)?.TargetPerk;
            return perk != null;
        }

        public List<BasicPerk> GetAvailablePerks()
        {
            if (GameManager.Me.GameState.HasFlag(GameState.PizzaSandbox))
            {
                // Sandbox narrows the data-backed perks further to those enabled for sandbox.
                return perks.FindAll(element => FindPerkData(element) != null).Where(p => p.EnabledInSandbox).ToList();
            }

            return perks.FindAll(element => FindPerkData(element) != null);
        }

        public bool IsSuperPerk(BasicPerk perk)
        {
            // A perk without a data entry is never super.
            return perkDataCollection.Find(element => element.TargetPerk == perk)?.IsSuper ?? false;
        }
        
        private PerkData FindPerkData(int basicPerkID)
        {
            return perkDataCollection.Find(element => element.TargetPerk.ID == basicPerkID);
        }

        private PerkData FindPerkData(BasicPerk basicPerk)
        {
            return perkDataCollection.Find(element => element.TargetPerk == basicPerk);
        }
    }
}
