/*
 * Watches fish products in the kitchen and records in a bit-mask platform stat each fish id that
 * gets burnt, which drives the money waster achievement. Init builds the mask of fish ids and
 * gathers the fish parts already present. Unless the achievement is already unlocked, it then
 * listens for newly spawned parts and starts a coroutine that polls the list once per second. Each
 * poll drops null entries, reports and removes burnt parts, and stops once the platform reports
 * the achievement unlocked. Deinit stops the coroutine and removes the spawn handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BC.GamingPlatforms;
using UnityEngine;
using LanleTix;

namespace Sushi.Achievements
{
    public class MoneyWasterAchievementTracker : ISushiAchievementTracker
    {
        private static readonly List<GoodnesType> CheckingGoodnessTypes = new List<GoodnesType>()
        {
            GoodnesType.ThermalBaking, GoodnesType.ThermalFrying, GoodnesType.ThermalGrilled,
            GoodnesType.ThermalDeepFrying
        };

        private const float ACHIEVEMENT_UNLOCK_CHECK_SECONDS_INTERVAL = 1f;
        /// <summary>
        /// A part counts as burnt when its average for any of the checked thermal goodness types
        /// reaches this value or more.
        /// </summary>
        private const float BURNT_THERMAL_VALUE = 150f;
        private const string MONEY_WASTER_ACHIEVEMENT_KEY = "DLC_SUSHI_MONEY_WASTER";
        private const string MASK_MONEY_WASTER_ACHIEVEMENT_KEY = "MASK_DLC_SUSHI_MONEY_WASTER";

        private readonly List<ProductPart> observedProductParts = new List<ProductPart>();

        /// <summary>
        /// This pairs the achievement key with a mask that has one bit set for each configured fish
        /// product id, and it is handed to the bit-stat update.
        /// </summary>
        private KeyValuePair<string, int[]> achievementToBitMask;
        private Coroutine startedCoroutine;

        public void Init()
        {
            UpdateBitMask();
            CollectExistingFishProducts();

            if (IsAchievementUnlocked() == false)
            {
                ProductPart.Spawned += OnProductPartSpawned;

                startedCoroutine = Game.Coroutines.StartCoroutine(AchievementUnlockRoutine());
            }
        }

        private void UpdateBitMask()
        {
            var fishProductIds = Game.Configurations.Sushi.Progression.FishProductIds;
            // The mask uses one int per 32 ids, sized from the largest id: a largest id of 70
            // gives 70/32+1 = 3 ints. The configured list must not be empty, because Max throws on
            // an empty sequence.
            int[] bitMask = new int[fishProductIds.Max() / 32 + 1];

            foreach (int fishId in fishProductIds)
            {
                // Id 70, for example, lands in int 2 at bit 70 % 32 = 6.
                int index = fishId / 32;
                bitMask[index] = Utils.SetBitToInt(bitMask[index], fishId % 32, true);
            }
            achievementToBitMask = new KeyValuePair<string, int[]>(MONEY_WASTER_ACHIEVEMENT_KEY, bitMask);
        }

        private void CollectExistingFishProducts()
        {
            observedProductParts.Clear();
            observedProductParts.AddRange(Game.KitchenServices.ObjectContainer.GetObjects<ProductPart>(IsFishProduct));
        }

        private bool IsAchievementUnlocked()
        {
            // The achievement counts as unlocked only when the platform query succeeds and reports
            // true; a failed query is treated as locked.
            return GamingPlatformManager.StatsAchievements.IsAchievementUnlocked(MONEY_WASTER_ACHIEVEMENT_KEY, out bool isAchievementUnlocked) && isAchievementUnlocked;
        }

        public void Deinit()
        {
            if (startedCoroutine != null)
            {
                Game.Coroutines.StopCoroutine(startedCoroutine);
            }

            ProductPart.Spawned -= OnProductPartSpawned;
        }

        private IEnumerator AchievementUnlockRoutine()
        {
            while (true)
            {
                observedProductParts.RemoveAll(x => x == null);

                foreach (ProductPart productPart in observedProductParts)
                {
                    if (IsProductBurnt(productPart))
                    {
                        SetFishProductBurnt(productPart.ID);
                    }
                }

                // Burnt parts are removed after being reported, so each part is reported on one
                // poll only.
                observedProductParts.RemoveAll(IsProductBurnt);

                if (IsAchievementUnlocked())
                {
                    yield break;
                }

                yield return new WaitForSeconds(ACHIEVEMENT_UNLOCK_CHECK_SECONDS_INTERVAL);
            }
        }

        /// <summary>
        /// Spawned parts reach this list only while the handler is hooked, and Init hooks it only
        /// if the achievement was still locked.
        /// </summary>
        private void OnProductPartSpawned(ProductPart productPart)
        {
            if (IsFishProduct(productPart))
            {
                observedProductParts.Add(productPart);
            }
        }

        private bool IsFishProduct(ProductPart productPart)
        {
            return Game.Configurations.Sushi.Progression.FishProductIds.Contains(productPart.ID);
        }

        private bool IsProductBurnt(ProductPart productPart)
        {
            foreach (GoodnesType goodnesType in CheckingGoodnessTypes)
            {
                if (productPart.stats.thermalGoodness.GetAverageValue(goodnesType) >= BURNT_THERMAL_VALUE)
                {
                    return true;
                }
            }

            return false;
        }

        private void SetFishProductBurnt(int fishId)
        {
            // Passes the fish id with a true value and the id mask to the shared bit-stat helper
            // under the mask stat key.
            GamingPlatformUtils.UpdateBitStat(GamingPlatformManager.StatsAchievements, MASK_MONEY_WASTER_ACHIEVEMENT_KEY, true, fishId, achievementToBitMask);
        }
    }
}
