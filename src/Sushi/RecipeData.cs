/*
 * Per-recipe player state, serialized to JSON with an id and upgrade level; level 0 means locked.
 */
using Newtonsoft.Json;

namespace Sushi
{
    [System.Serializable]
    public class RecipeData
    {
        public const int STATE_UNKNOWN = 0;
        public const int STATE_UNAVAILABLE = 1;
        public const int STATE_AVAILABLE = 2;

        [JsonProperty]
        public int RecipeId { get; set; }

        [JsonProperty]
        public int UpgradeLevel { get; set; }

        public bool IsUnlocked => UpgradeLevel > 0;

        /// <summary>
        /// Kept out of both JSON and Unity serialization. After a load it holds 0 (STATE_UNKNOWN)
        /// until SetProductsAvailable is called.
        /// </summary>
        [JsonIgnore][field: System.NonSerialized]
        public int ProductsUnlockedState { get; set; }

        /// <summary>
        /// Moves a recipe from level 0 to level 1 and returns true. Returns false, without changing
        /// anything, for any other level.
        /// </summary>
        public bool Unlock()
        {
            if (UpgradeLevel == 0)
            {
                UpgradeLevel = 1;
                return true;
            }
            else
            {
                return false;
            }
        }

        public void SetProductsAvailable(bool value)
        {
            ProductsUnlockedState = value ? STATE_AVAILABLE : STATE_UNAVAILABLE;
        }
    }
}
