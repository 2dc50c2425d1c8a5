/*
 * Tracks which content IDs of each unlock type the player has unlocked, persists that set through
 * the save system, and raises ContentUnlocked when a new ID is added. Initialize registers with
 * the save manager and Deinitialize unregisters and clears the set, so saves capture it only
 * between those calls. The baking configuration decides whether an item needs unlocking and what
 * it costs in bake points. Items the configuration does not list as unlockable always report as
 * unlocked. On load, the nested save pack's AfterLoad hands itself to the baking service's
 * instance, which adopts the loaded dictionary.
 */
using WI;
using System;
using System.Collections.Generic;
using Initialization;

namespace Baking
{
    public class BakingContentUnlock : IInitializable, ISaveable
    {
        #region Private Fields
        /// <summary>
        /// Maps each unlock type to the IDs unlocked under it. The IsUnlocked guard in Unlock keeps
        /// each list free of duplicates.
        /// </summary>
        private Dictionary<ContentUnlockType, List<int>> UnlockedContentCollection { get; set; } = new Dictionary<ContentUnlockType, List<int>>();
        #endregion

        #region Public Methods
        /// <summary>
        /// Raised once per newly stored ID, after it is added, so handlers already see IsUnlocked
        /// return true for it.
        /// </summary>
        public event Action<ContentUnlockType, int> ContentUnlocked;
        #endregion

        #region IInitializable

        public bool Initialized { get; private set; }

        public void Initialize(Action initialized)
        {
            Game.SaveLoadManager.RegisterToSave(this);
            this.Initialized = true;
            initialized?.Invoke();

        }

        public void Deinitialize()
        {
            Game.SaveLoadManager.UnregisterFromSave(this);
            this.UnlockedContentCollection.Clear();
            this.Initialized = false;
        }

        #endregion

        #region ISaveable

        public ISavePack SaveYourself()
        {
            // The pack is given the live dictionary, not a copy, so it reflects whatever the set
            // holds when it is serialized.
            return new BakingContentUnlockSaveData(this.UnlockedContentCollection);
        }

        /// <summary>
        /// Called from the pack's AfterLoad. It discards the current unlocks and takes the loaded
        /// dictionary instance in their place.
        /// </summary>
        public void ApplySaveData(BakingContentUnlockSaveData saveData)
        {
            this.UnlockedContentCollection.Clear();
            this.UnlockedContentCollection = saveData.unlockedContentCollection;
        }

        /// <summary>
        /// Kept out of the default save.
        /// </summary>
        public bool SaveInDefaultSave => false;
        public int SavePriority => 0;

        [System.Serializable]
        public class BakingContentUnlockSaveData : ISavePack
        {
            public Dictionary<ContentUnlockType, List<int>> unlockedContentCollection;

            public BakingContentUnlockSaveData(Dictionary<ContentUnlockType, List<int>> unlockedContentCollection)
            {
                this.unlockedContentCollection = unlockedContentCollection;
            }

            public void AfterLoad()
            {
                // The null-conditional skips applying when the baking service has no ContentUnlock
                // instance.
                Game.Services.GetService<BakingService>().ContentUnlock?.ApplySaveData(this);
            }

            public void BeforeSave()
            {
               
            }

            public bool BinaryData(out int id, out byte[] data)
            {
                data = null;
                id = int.MinValue;
                return false; // Nothing to save in binary format
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data)
            {
            }
        }
        #endregion

        #region Public Methods

        public bool IsUnlockable(ContentUnlockType contentUnlockType, int unlockID)
        {
            return Game.Configurations.Baking.ContentUnlock.IsContentUnlockable(contentUnlockType, unlockID);
        }

        public bool IsUnlocked(ContentUnlockType contentUnlockType, int unlockID)
        {
            // Content the configuration does not mark as unlockable counts as unlocked, so callers
            // need no separate check for free content.
            if (!IsUnlockable(contentUnlockType, unlockID))
            {
                return true;
            }

            // A type with no entry yet means nothing of that type is unlocked.
            if (this.UnlockedContentCollection.TryGetValue(contentUnlockType, out var list))
            {
                return list.Contains(unlockID);
            }

            return false;
        }

        /// <summary>
        /// Walks every entry of every type in the configuration. Unlock skips IDs already unlocked,
        /// so a second call fires no events for repeats.
        /// </summary>
        public void UnlockAll()
        {
            foreach (var kvp in Game.Configurations.Baking.ContentUnlock.ContentUnlockDataCollection)
            {
                foreach (var contentUnlockData in kvp.Value)
                {
                    this.Unlock(contentUnlockData.UnlockType, contentUnlockData.UnlockID);
                }
            }
        }

        public void Unlock(ContentUnlockType contentUnlockType, int unlockID)
        {
            // Stops non-unlockable IDs from being stored and keeps each list free of duplicates.
            if (!IsUnlockable(contentUnlockType, unlockID) || IsUnlocked(contentUnlockType, unlockID))
            {
                return;
            }

            // A type's list is created lazily on its first unlock.
            if (!this.UnlockedContentCollection.TryGetValue(contentUnlockType, out var list))
            {
                list = new List<int>();
                this.UnlockedContentCollection.Add(contentUnlockType, list);
            }

            list.Add(unlockID);
            this.ContentUnlocked?.Invoke(contentUnlockType, unlockID);
        }

        public void UnlockForBakePoints(ContentUnlockType contentUnlockType, int unlockID)
        {
            // Returns silently when any check fails, so nothing is deducted unless all three pass.
            if (!IsUnlockable(contentUnlockType, unlockID) || IsUnlocked(contentUnlockType, unlockID) || !this.HasEnoughBakePointsToUnlock(contentUnlockType, unlockID))
            {
                return;
            }

            // The cost is removed by adding its negative. For example, 120 points with a cost of
            // 50 leaves 70, after which Unlock stores the ID and fires the event.
            var bakePoints = Game.Configurations.Baking.ContentUnlock.GetContentUnlockBakePoints(contentUnlockType, unlockID);
            PlayerStats.Me.AddCookingPoints(-bakePoints);
            this.Unlock(contentUnlockType, unlockID);
        }

        public List<int> GetAllUnlocks(ContentUnlockType contentUnlockType)
        {
            // Returns the stored list itself when one exists, so a caller that changes it changes
            // the unlock state. For a type with none, it returns a fresh empty list that is not
            // stored.
            if (!this.UnlockedContentCollection.TryGetValue(contentUnlockType, out var result))
            {
                result = new List<int>();
            }

            return result;
        }

        public bool HasEnoughBakePointsToUnlock(ContentUnlockType contentUnlockType, int unlockID)
        {
            // Non-unlockable content gives false here, even though IsUnlocked reports it as
            // unlocked.
            if (!IsUnlockable(contentUnlockType, unlockID))
            {
                return false;
            }

            var bakePoints = Game.Configurations.Baking.ContentUnlock.GetContentUnlockBakePoints(contentUnlockType, unlockID);
            // An equal amount is enough: 50 points against a cost of 50 passes.
            return PlayerStats.Me.cookingPoints >= bakePoints;
        }

        public ContentUnlockType DetermineContentUnlockType(AssetBundleType assetBundleType)
        {
            // All three product bundle kinds map to Product, and any bundle type without a case
            // maps to Unknown.
            switch (assetBundleType)
            {
                case AssetBundleType.PRODUCTS:
                case AssetBundleType.COOKING_PRODUCTS: 
                case AssetBundleType.OVEREXPOSED_COOKING_PRODUCTS: return ContentUnlockType.Product;
                case AssetBundleType.CONTAINERS: return ContentUnlockType.Container;
                case AssetBundleType.DUMMY: return ContentUnlockType.Dummy;
                case AssetBundleType.TOOLS: return ContentUnlockType.Tool;
                default: return ContentUnlockType.Unknown;
            }
        }

        #endregion
    }
}
