/*
 * Serializable reward entry keyed by quest category and tier.
 * PizzaQuestsConstants.GetQuestCategoryReward looks it up by both keys. It carries a perk ID and
 * diploma IDs to unlock and to hide.
 */
using System;
using UnityEngine;

namespace Pizza
{
    [Serializable]
    public class QuestCategoryReward
    {
        [SerializeField] private PizzaQuestCategory category;
        [SerializeField] private int tier;
        /// <summary>
        /// perkId and diplomaIdToHide default to -1, while diplomaIdUnlock defaults to 0. An entry
        /// left unedited keeps these values.
        /// </summary>
        [SerializeField] private int perkId = -1;
        [SerializeField] private int diplomaIdUnlock;
        [SerializeField] private int diplomaIdToHide = -1;
        
        public PizzaQuestCategory Category { get{ return category;} }
        public int Tier{ get{ return tier;} }
        public int PerkId { get {return perkId;} }
        public int DiplomaIdToUnlock { get {return diplomaIdUnlock;} }
        public int DiplomaIdToHide {get { return diplomaIdToHide;}}
    }
}
