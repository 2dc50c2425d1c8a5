/*
 * Indexes tutorial categories by ID and flattens every category's tutorials into one list, both
 * filled from BakingTutorialConfigurationNode when Initialize runs. Tutorial lookups scan the flat
 * list, while category lookups go through the dictionary and return null for unknown IDs. The
 * constructor creates both collections empty, so queries made before Initialize find nothing.
 */
using System.Collections.Generic;
using Configuration;

namespace Baking
{
    public class BakingTutorialConfiguration
    {
        public IReadOnlyList<BakingTutorialConfigurationData> TutorialDataCollectionRead => TutorialDataCollection;
        /// <summary>
        /// The view reads the live dictionary keys, so it reflects categories added later by
        /// Initialize.
        /// </summary>
        public IReadOnlyCollection<string> CategoryIDsRead => TutorialCategoriesData.Keys;

        private List<BakingTutorialConfigurationData> TutorialDataCollection { get; set; }
        private Dictionary<string, BakingTutorialCategoryConfigurationData> TutorialCategoriesData { get; set; }

        public BakingTutorialConfiguration()
        {
            TutorialDataCollection = new List<BakingTutorialConfigurationData>();

            TutorialCategoriesData = new Dictionary<string, BakingTutorialCategoryConfigurationData>();
        }

        public BakingTutorialConfigurationData FindTutorialData(string id)
        {
            // List.Find returns the first tutorial whose ID matches, or null. If an ID appears in
            // several categories, the one from the earliest category wins.
            return TutorialDataCollection.Find(element => element.ID == id);
        }

        public BakingTutorialCategoryConfigurationData FindTutorialCategoryData(string categoryID)
        {
            if (TutorialCategoriesData.ContainsKey(categoryID))
            {
                return TutorialCategoriesData[categoryID];
            }

            return null;
        }

        /// <summary>
        /// Returns the category's own list, not a copy, or null when the category ID is unknown.
        /// </summary>
        public List<BakingTutorialConfigurationData> GetCategoryTutorials(string categoryID)
        {
            if (TutorialCategoriesData.ContainsKey(categoryID))
            {
                return TutorialCategoriesData[categoryID].BakingTutorialConfigurationDataCollection;
            }

            return null;
        }

        [CustomInitialize]
        public void Initialize(ConfigurationNodesCollection configurationNodesCollection)
        {
            TryFetchDataFromConfigurationNodes(configurationNodesCollection);
        }

        private void TryFetchDataFromConfigurationNodes(ConfigurationNodesCollection configurationNodesCollection)
        {
            var tutorialConfigurationNode = configurationNodesCollection.GetNode<BakingTutorialConfigurationNode>();

            // Dictionary.Add throws on a repeated category ID. The order of categories also sets
            // the order of TutorialDataCollection, which decides which match FindTutorialData
            // returns first.
            foreach (BakingTutorialCategoryConfigurationData BakingTutorialCategoryConfigurationDataElement in
                     tutorialConfigurationNode.BakingTutorialCategoryConfigurationDataCollection)
            {
                TutorialCategoriesData.Add(BakingTutorialCategoryConfigurationDataElement.ID,
                    BakingTutorialCategoryConfigurationDataElement);

                TutorialDataCollection.AddRange(BakingTutorialCategoryConfigurationDataElement
                    .BakingTutorialConfigurationDataCollection);
            }
        }
    }
}
