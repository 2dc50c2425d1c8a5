using Configuration;
using System;
using System.Collections.Generic;

namespace Baking
{
    /// <summary>
    /// Definition of what amount of bake points needs to be accumulated to unlock given content.
    /// </summary>
    public class BakingContentUnlockConfiguration
    {
        /// <summary>
        /// Gets the collection of content unlock data.
        /// </summary>
        /// <value>
        /// The content unlock data collection.
        /// </value>
        public Dictionary<ContentUnlockType, List<ContentUnlockData>> ContentUnlockDataCollection { get; private set; }

        [CustomInitialize]
        private void Initialize(ConfigurationNodesCollection configurationNodesCollection)
        {
            // Rebuilt from scratch on each initialize; entries from all unlock nodes are merged,
            // grouped by unlock type.
            ContentUnlockDataCollection = new Dictionary<ContentUnlockType, List<ContentUnlockData>>();
            
            foreach(BakingContentUnlockConfigurationNode node in configurationNodesCollection.GetNodes<BakingContentUnlockConfigurationNode>() )
            {
                FetchDataFromConfigNode(node);
            }
        }

        /// <summary>
        /// Determine if certain content is unlockable.
        /// </summary>
        /// <param name="contentUnlockType">Type of the content unlock.</param>
        /// <param name="unlockID">The content type id.</param>
        /// <returns> Returns true if can be unlocked else returns false.</returns>
        public bool IsContentUnlockable(ContentUnlockType contentUnlockType, int unlockID)
        {
            List<ContentUnlockData> elementsPerType;
            // Being listed under the type is enough; the point cost is not checked here.
            return ContentUnlockDataCollection.TryGetValue(contentUnlockType, out elementsPerType) && elementsPerType.Find((ContentUnlockData element) => element.UnlockID == unlockID) != null;
        }

        /// <summary>
        /// Gets the bake points cost of unlocking certain content.
        /// </summary>
        /// <param name="contentUnlockType">Type of the content unlock.</param>
        /// <param name="unlockID">The content type id.</param>
        /// <returns>The number of bake points that must be accumulated in order to unlock content.</returns>
        public int GetContentUnlockBakePoints(ContentUnlockType contentUnlockType, int unlockID)
        {
            List<ContentUnlockData> elementsPerType;
            if (ContentUnlockDataCollection.TryGetValue(contentUnlockType, out elementsPerType))
            {
                // Unlisted content costs 0 points, the same as content configured with a cost of
                // zero.
                return elementsPerType.Find((ContentUnlockData element) => element.UnlockID == unlockID)?.RequiredBakePoints ?? 0;
            }
            return 0;
        }

        private void FetchDataFromConfigNode(BakingContentUnlockConfigurationNode configNode)
        {
            foreach (ContentUnlockData data in configNode.ContentUnlockDataCollection)
            {
                List<ContentUnlockData> elementsPerType;

                // Duplicate ids are kept; later lookups return the first one added.
                if (!ContentUnlockDataCollection.TryGetValue(data.UnlockType, out elementsPerType))
                {
                    elementsPerType = new List<ContentUnlockData>();
                    ContentUnlockDataCollection.Add(data.UnlockType, elementsPerType);
                }

                elementsPerType.Add(data);
            }
        }
    }
}
