/*
 * Shared ids and tuning numbers for the sushi code, kept as compile-time constants plus a few
 * read-only collections built once.
 */
using System.Collections.Generic;

namespace Sushi
{
    public static class SushiConsts
    {
        /// <summary>
        /// The ids in this block share one integer type, so nothing stops a product id from being
        /// passed where a recipe or item id is expected.
        /// </summary>
        public const int NIGIRI_PRODUCT_ID = 6000;
        public const int NORI_PRODUCT_ID = 6002;
        public const int HALF_OF_NORI_PRODUCT_ID = 6057;
        public const int WASABI_ROOT_PRODUCT_ID = 6026;
        public const int GRATED_WASABI_PRODUCT_ID = 6039;
        /// <summary>
        /// The name marks this as a recipe id, unlike the product and item ids around it.
        /// </summary>
        public const int TEMPURA_RECIPE_ID = 12;
        public const int TAMAGOYAKI_PRODUCT_ID = 6033;
        public const int TAMAGOYAKI_SASHIMI_SLICE_ID = 6706;
        public const int TAMAGOYAKI_MIX_PRODUCT_ID = 6116;
        public const int WASABI_BOWL_ID = 6506;
        public const int FLOUR_PRODUCT_ID = 6201;
        public const int TEMPURA_PRODUCT_ID = 6109;
        public const int SMOOTH_TEMPURA_PRODUCT_ID = 6110;
        public const int COLD_TEMPURA_PRODUCT_ID = 6111;
        public const int COLD_SMOOTH_TEMPURA_PRODUCT_ID = 6112;
        public const int ICE_CUBE_PRODUCT_ID = 6049;
        public const int NORI_STRIP_PRODUCT_ID = 6048;
        public const int CRUMPLED_PAPER_TOWEL_ID = 6801;
        public const int SQUASHED_MAKI_ID = 6803;
        public const int RICE_BAG_ID = 6200;
        public const int MAKI_KNIFE_ID = 6510;
        public const int NIGIRI_KNIFE_ID = 6503;

        public const int SQUID_CAP_PRODUCT_ID = 6064;

        public const float FISH_CUT_ANGLE = 60f;

        public const float DIP_IN_TEMPURA_REQUIRED_QUANTITY = 10f;
        public const float ROLL_IN_FLOUR_REQUIRED_QUANTITY = 10f;
        public const float HEAT_THRESHOLD_TO_CONSIDER_HEATED = 0.1f;
        public const float COOKED_RICE_TEMPERATURE = 100f;
        public const float COOKED_RICE_THERMAL_BOILING_VALUE = 100f;
        public const int MAKI_MAX_PRODUCTS_IN_ROW = 4;
        /// <summary>
        /// The two checkout id sets are static readonly arrays, because C# constants cannot hold
        /// arrays.
        /// </summary>
        public static readonly int[] REGULAR_CHECKOUTS_IDS = {60, 67};
        public static readonly int[] SPECIAL_CHECKOUTS_IDS = {70, 38};


        /// <summary>
        /// Collects the four tempura liquid product ids declared above into a list built once and
        /// exposed only as IReadOnlyList.
        /// </summary>
        public static IReadOnlyList<int> TempuraLiquidIds { get; } = new List<int>
        {
            TEMPURA_PRODUCT_ID,
            SMOOTH_TEMPURA_PRODUCT_ID,
            COLD_TEMPURA_PRODUCT_ID,
            COLD_SMOOTH_TEMPURA_PRODUCT_ID
        };

        /// <summary>
        /// A string id, unlike the integer ids above.
        /// </summary>
        public const string SHOP_PARCEL_SENDER_ID = "sushiShop";
    }
}
