/*
 * Configures pizza achievements. The asset holds two lists of achievement entries, one whose data
 * is a list of int IDs and one whose data is a category string, plus a constants block. Both entry
 * types derive from a generic base that supplies the achievement ID and a Data property, and each
 * subclass overrides Data to return its own serialized field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(
        fileName = "PizzaAchievementsConfigurationNode",
        menuName = "Configuration/Pizza/Achievements Configuration Node")]
    public class PizzaAchievementsConfigurationNode : ScriptableObjectConfigurationNode
    {
        public List<PizzaAchievementData> OrdersAchievements => ordersAchievements;
        public List<PizzaIngredientCategoryAchievementData> ProductCategoryAchievements => productCategoryAchievements;
        public PizzaAchievementConstants Constants => constants;

        [SerializeField]
        private List<PizzaAchievementData> ordersAchievements = new List<PizzaAchievementData>();

        [SerializeField]
        private List<PizzaIngredientCategoryAchievementData> productCategoryAchievements = new List<PizzaIngredientCategoryAchievementData>();

        [SerializeField]
        private PizzaAchievementConstants constants;
    }

    [System.Serializable]
    public class PizzaAchievementConstants
    {
        public float OrdersMinGoldStarsToCompleteQuest => ordersMinGoldStarsToCompleteQuest;

        [SerializeField]
        private float ordersMinGoldStarsToCompleteQuest = 4;
    }

    [System.Serializable]
    public class PizzaConfigurableAchievementData<T> : IPizzaConfigurableAchievement<T>
    {
        /// <summary>
        /// Getter-only auto-property that is never assigned, so on the base class it returns
        /// default(T). Unity does not serialize it; subclasses override it to expose a serialized
        /// field.
        /// </summary>
        public virtual T Data
        {
            get;
        }
        public string AchievementID => achievementID;

        [SerializeField]
        private string achievementID;
    }

    [System.Serializable]
    public class PizzaIngredientCategoryAchievementData : PizzaConfigurableAchievementData<string>
    {
        public override string Data => productCategory;

        [SerializeField]
        private string productCategory;
    }

    [System.Serializable]
    public class PizzaAchievementData : PizzaConfigurableAchievementData<List<int>>
    {
        /// <summary>
        /// Returns the serialized list itself, so changes made by callers change the asset.
        /// </summary>
        public override List<int> Data => connectedIDs;

        [SerializeField]
        private List<int> connectedIDs;
    }
}
