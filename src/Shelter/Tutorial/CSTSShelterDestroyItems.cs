/*
 * Trims scene objects down to configured counts when a tutorial step is applied. For each
 * configured entry, GetCorrespondingItems gathers the GameObjects of every active object of the
 * matching asset kind and ID. Apply then destroys objects from the end of that array until only
 * CapacityLeft remain. An asset kind without a lookup yields null, and that entry is skipped.
 */
using System.Collections.Generic;
using System.Linq;
using CS.CookingSchool;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterDestroyItems : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        /// <summary>
        /// One trimming rule: the asset kind and ID to match, and how many matching objects may
        /// stay in the scene.
        /// </summary>
        [System.Serializable]
        private class ItemData
        {
            [SerializeField]
            private AssetBundleType assetType;
            public AssetBundleType AssetType => assetType;
            [SerializeField]
            private int assetID;
            public int AssetID => assetID;
            [SerializeField]
            private int capacityLeft;
            public int CapacityLeft => capacityLeft;
        }

        [SerializeField]
        private List<ItemData> itemDataCollection = new List<ItemData>();
        [SerializeField]
        private bool final;
        public bool AtFinale => final;

        public void Apply()
        {
            foreach (var itemData in itemDataCollection)
            {
                var correspondingItems = GetCorrespondingItems(itemData.AssetType, itemData.AssetID);
                if (correspondingItems != null)
                {
                    // The loop counts down from the number of matches. For example, 5 matches with
                    // CapacityLeft 2 destroy the objects at indices 4, 3 and 2 and keep the first
                    // two. A CapacityLeft at or above the count destroys nothing.
                    var amountToLeave = correspondingItems.Count();
                    for (var i = amountToLeave; i > itemData.CapacityLeft; i--)
                        Destroy(correspondingItems[i - 1]);
                }
            }
        }

        /// <summary>
        /// Maps each asset kind to its component type and returns the GameObjects of active
        /// instances with the given ID. For PRODUCTS, only infinite or canned products count. Which
        /// objects survive the trim follows the order FindObjectsOfType returns them in.
        /// </summary>
        private GameObject[] GetCorrespondingItems(AssetBundleType assetType, int assetID)
        {
            switch (assetType)
            {
                case AssetBundleType.PARTS:
                    return FindObjectsOfType<ProductPart>().Where(entry => entry.ID == assetID).Select(data => data.gameObject).ToArray();
                case AssetBundleType.TOOLS:
                    return FindObjectsOfType<MovableTool>().Where(entry => entry.id == assetID).Select(data => data.gameObject).ToArray();
                case AssetBundleType.PRODUCTS:
                    return FindObjectsOfType<Product>()
                        .Where(entry => (entry is InfiniteProduct || entry is CannedProduct) && entry.ID == assetID).Select(data => data.gameObject).ToArray();
                case AssetBundleType.DUMMY:
                    return FindObjectsOfType<DummyMovable>().Where(entry => entry.id == assetID).Select(data => data.gameObject).ToArray();
                case AssetBundleType.CONTAINERS:
                    return FindObjectsOfType<Container>().Where(entry => entry.id == assetID).Select(data => data.gameObject).ToArray();
                default:
                    return null;
            }
        }
    }
}
