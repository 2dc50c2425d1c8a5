/*
 * A fish supplier configuration asset: its id, the product ids it unlocks and its icon, with
 * localization keys built from the id.
 */
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;

namespace Sushi
{
    [CreateAssetMenu(fileName = "FishSupplier", menuName = "Sushi/Sushi Fish Supplier")]
    public class FishSupplier : ScriptableObject
    {
        [SerializeField] private int id;
        [SerializeField] private List<int> unlockedProductIds;
        [SerializeField] private AssetBundleAssetReference iconRef;

        public int Id => id;
        public List<int> UnlockedProductIds => unlockedProductIds;
        /// <summary>
        /// LoadAsset is called on every read of Icon.
        /// </summary>
        public Sprite Icon => iconRef.LoadAsset<Sprite>();
        /// <summary>
        /// For example, id 3 gives DLC_Sushi_Fisherman_3; the two unlock keys below follow the same
        /// pattern.
        /// </summary>
        public string NameLocId => $"DLC_Sushi_Fisherman_{id}";
        public string UnlockNotificationTextLocId => $"DLC_Sushi_Fisherman_Unlock_{id}";
        public string UnlockNotificationLongTextLocId => $"DLC_Sushi_Fisherman_UnlockLong_{id}";
    }
}
