/*
 * Serializable quest tier settings and rewards. Progress in a category is divided by that
 * category's quests-per-tier to get a tier. The category and tier together then select a
 * QuestCategoryReward from questRewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pizza
{
    [Serializable]
    public class CompletedQuestsPerCategory
    {
        [SerializeField] private PizzaQuestCategory category;
        [SerializeField] private int completedQuestsPerTier = 5;

        public PizzaQuestCategory Category
        {
            get { return category; }
        }

        public int CompletedQuestsPerTier
        {
            get { return completedQuestsPerTier; }
        }
    }

    [Serializable]
    public class PizzaQuestsConstants
    {
        [SerializeField] private List<CompletedQuestsPerCategory> completedQuestsPerCategory = new List<CompletedQuestsPerCategory>();
        [SerializeField] private QuestCategoryReward allCategoriesCompletedReward;
        [SerializeField] private List<QuestCategoryReward> questRewards = new List<QuestCategoryReward>();

        public QuestCategoryReward AllCategoriesCompletedReward
        {
            get { return allCategoriesCompletedReward; }
        }

        /// <summary>
        /// Uses the first entry for the category. If the category has no entry, it falls back to 5,
        /// matching the field default in CompletedQuestsPerCategory.
        /// </summary>
        public int GetCompletedQuestsPerTier(PizzaQuestCategory category)
        {
            var cert = completedQuestsPerCategory.FirstOrDefault(i=>i.Category==category);
            if (cert != null)
            {
                return cert.CompletedQuestsPerTier;
            }
            return 5;
        }
        
        /// <summary>
        /// Integer division floors the tier. A progress of 12 at 5 quests per tier gives tier 2.
        /// </summary>
        public int GetQuestCategoryTier(PizzaQuestCategory category, int progress)
        {
            return progress / GetCompletedQuestsPerTier(category);
        }

        /// <summary>
        /// Returns null when no reward matches both the category and the tier.
        /// </summary>
        public QuestCategoryReward GetQuestCategoryReward(PizzaQuestCategory category, int tier)
        {
            return questRewards.FirstOrDefault(r => r.Category == category && r.Tier == tier);
        }
    }
}
