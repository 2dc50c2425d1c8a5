/*
 * Holds per-faction settings edited in the inspector and read through getters: the id, whether the
 * faction is active at start, the factions it unlocks, its quest chain, icon, preferred and
 * initial radiation, linked lore location, feature toggles, and the special order reward and
 * penalty. Each quest in the chain is a nested FactionQuestData with dialogue line counts,
 * requirement and reward nodes, a conversation NPC and an achievement id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Shelter
{
    [Serializable]
    public class ShelterFactionConfigurationData
    {
        /// <summary>
        /// Describes one quest step; the two dialogue counts set how many numbered lines exist for
        /// the counter part of the localisation keys shown in the tooltips.
        /// </summary>
        [Serializable]
        public class FactionQuestData
        {
            [Tooltip("Dialogue lines displayed when quest is activated. Localisation key: shelter_quest_dialogueBefore_{campId}_{questId}_{counter}")] [SerializeField]
            private int initialDialogueCount;

            [Tooltip("Dialogue lines displayed when quest is completed. Localisation key: shelter_quest_dialogueAfter_{campId}_{questId}_{counter}")] [SerializeField]
            private int exitDialogueCount;

            /// <summary>
            /// Requirements and rewards are stored as configuration node types, so the conditions
            /// and payouts of each quest are defined by those nodes.
            /// </summary>
            [SerializeField]
            private List<Configuration.QuestRequirementNode> requirements;

            [SerializeField]
            private List<Configuration.QuestRewardNode> rewards;

            [Tooltip("NPC used in conversations")] [SerializeField]
            private int npcId;

            [SerializeField]
            private string achievementID;


            public int InitialDialogueCount => initialDialogueCount;
            public int ExitDialogueCount => exitDialogueCount;
            public IReadOnlyList<Configuration.QuestRequirementNode> Requirements => requirements;
            public IReadOnlyList<Configuration.QuestRewardNode> Rewards => rewards;
            public int NpcId => npcId;
            public string AchievementID => achievementID;
        }
        
        public int Id => id;
        public bool IsActiveAtStart => isActiveAtStart;
        /// <summary>
        /// Lists are returned as IReadOnlyList views over the serialized lists, so entries cannot
        /// be added or removed through these getters.
        /// </summary>
        public IReadOnlyList<FactionQuestData> QuestsData => questsData;
        public IReadOnlyList<int> UnlockedFactionIds => unlockedFactionIds;
        public Sprite Icon => icon;
        public int MinPreferredRadiation => minPreferredRadiation;
        public int MaxPreferredRadiation => maxPreferredRadiation;
        public int InitialRadiation => initialRadiation;
        public int LoreLocationId => loreLocationId;
        public bool FavouriteProductActive => favouriteProductActive;
        public bool PreferredRadiationActive => preferredRadiationActive;
        public float SpecialOrderReward => specialOrderReward;
        public float SpecialOrderPenalty => specialOrderPenalty;
       
        [SerializeField]
        private int id;
        [SerializeField]
        private bool isActiveAtStart;
        [Tooltip("Factions unlocked after completing all quests. If multiple factions unlock the same one, they must all be completed.")]
        [SerializeField]
        private List<int> unlockedFactionIds;
        [SerializeField]
        private List<FactionQuestData> questsData;
        [SerializeField]
        private Sprite icon;
        [SerializeField]
        private int minPreferredRadiation;
        [SerializeField]
        private int maxPreferredRadiation;
        /// <summary>
        /// The default of 10 lies inside the default 1 to 11 faction radiation range of
        /// ShelterFactionsConfigurationNode.
        /// </summary>
        [SerializeField]
        private int initialRadiation = 10;

        /// <summary>
        /// Defaults to -1 rather than 0, so a faction left unset does not refer to lore location id
        /// 0.
        /// </summary>
        [SerializeField]
        private int loreLocationId = -1;
        [Tooltip("Defines whether favourite product feature for this faction is active.")]
        [SerializeField]
        private bool favouriteProductActive;
        [Tooltip("Defines whether preferred radiation feature for this faction is active.")]
        [SerializeField]
        private bool preferredRadiationActive;
        [Tooltip("Cash reward for completing a special order")]
        [SerializeField]
        private float specialOrderReward;
        [Tooltip("Cash penalty for failing a special order")]
        [SerializeField]
        private float specialOrderPenalty;
    }
}
