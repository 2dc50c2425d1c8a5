/*
 * Loads pizza quest assets from the asset bundles named by the configuration nodes and serves
 * lookups over the instantiated quests and the shared constants. Initialize requests all bundles
 * in one call and passes QuestsAssetBundlesLoaded as the completion callback. That callback
 * re-reads the nodes from Game.Configurations and adds one instantiated copy of each PizzaQuest
 * asset. AllQuests stays empty until the callback runs, and Constants come from the first node
 * only.
 */
using System.Collections.Generic;
using Configuration;
using UnityEngine;
using UnityEngine.Assertions;
using System;
using System.Linq;

namespace Pizza.Configuration
{
    public class PizzaQuestsConfiguration
    {
        public PizzaQuestsConstants Constants { get; private set; }
        public List<PizzaQuest> AllQuests { get; private set; }

        #region Initialize
        
        [CustomInitialize]
        public void Initialize(ConfigurationNodesCollection configurationNodesCollection)
        {
            AllQuests = new List<PizzaQuest>();
            TryFetchDataFromConfigurationNodes(configurationNodesCollection);
        }
        #endregion

        public PizzaQuest GetQuest(int id)
        {
            // Returns null when no quest has this ID, which includes any call made before the
            // bundles finish loading.
            return AllQuests.Find(recipe => recipe.Id == id);
        }

        public int GetQuestCategoryTier(PizzaQuestCategory category, int progress)
        {
            // Passes straight through to Constants, which stays unassigned when no quest node
            // exists.
            return Constants.GetQuestCategoryTier(category, progress);
        }

        public QuestCategoryReward GetQuestCategoryReward(PizzaQuestCategory category, int tier)
        {
            return Constants.GetQuestCategoryReward(category, tier);
        }

        private void TryFetchDataFromConfigurationNodes(ConfigurationNodesCollection configurationNodesCollection)
        {
            var nodes = configurationNodesCollection.GetNodes<PizzaQuestsConfigurationNode>();
            
            var assetBundles = new List<string>();
            for (var i = 0; i < nodes.Count; i++)
            {
                assetBundles.Add(nodes[i].QuestsAssetBundleName);
            }

            Game.AssetBundles.LoadAssetBundles(assetBundles, QuestsAssetBundlesLoaded);
            // Only the first node's constants are read, and any later node's constants are
            // ignored.
            var question = nodes.FirstOrDefault();
            if (question != null)
            {
                Constants = question.PizzaQuestsConstants;
            }
        }

        private void QuestsAssetBundlesLoaded()
        {
            // Reads the nodes from the global configuration collection, not from the collection
            // that was passed to Initialize.
            var pizzaQuestsNodes = Game.Configurations.ConfigurationNodesCollection.GetNodes<PizzaQuestsConfigurationNode>();
            
            foreach (var pizzaQuestsConfigurationNode in pizzaQuestsNodes)
            {
                var templates = Game.AssetBundles.LoadAllAssets<PizzaQuest>(pizzaQuestsConfigurationNode.QuestsAssetBundleName);

                foreach (var templatePrefab in templates)
                {
                    // Instantiate makes a runtime copy, so changes made to a quest do not touch
                    // the asset loaded from the bundle.
                    AllQuests.Add(UnityEngine.Object.Instantiate(templatePrefab));
                }
            }
        }
    }
}
