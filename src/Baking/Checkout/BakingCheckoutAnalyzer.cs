/*
 * Sorts a checkout's cakes into cookies and cakes by comparing each cake's CurrentPortionCount
 * with a configured threshold: at or below it counts as cookies, above it as cake. The counting
 * and summing helpers use that split, and GetDominant compares the two portion totals.
 * FindBiggestCake and PortionCount work on whole-stack portion counts instead. No state is kept
 * between calls.
 */
using System.Collections.Generic;
using System.Linq;

namespace Baking.Checkout
{
    public static class BakingCheckoutAnalyzer
    {
        /// <summary>
        /// Evaluated on each use, so every comparison reads the threshold currently held in
        /// configuration.
        /// </summary>
        private static global::Configuration.CheckoutAttributes CheckoutAttributes => Game.Configurations.Baking.Common.CheckoutAttributes;

        /// <summary>
        /// Returns true for an empty list, because no cake exceeds the threshold.
        /// </summary>
        public static bool IsCookiesOnly(List<Cake> cakes)
        {
            foreach (var c in cakes)
            {
                if (c.CurrentPortionCount > CheckoutAttributes.PortionCakeTypeThreshold)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Also returns true for an empty list, so an empty list counts as both cookies-only and
        /// cake-only.
        /// </summary>
        public static bool IsCakeOnly(List<Cake> cakes)
        {
            foreach (var c in cakes)
            {
                if (c.CurrentPortionCount <= CheckoutAttributes.PortionCakeTypeThreshold)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds each cookie's own CurrentPortionCount, whereas CakesPortionCount adds
        /// WholeStackCurrentPortionCount.
        /// </summary>
        public static float CookiesPortionCount(List<Cake> cakes)
        {
            float portionCount = 0;

            foreach (var cake in cakes)
            {
                if (cake.CurrentPortionCount <= CheckoutAttributes.PortionCakeTypeThreshold)
                {
                    portionCount += cake.CurrentPortionCount;
                }
            }

            return portionCount;
        }

        public static int CookiesCount(List<Cake> cakes)
        {
            var count = 0;

            foreach (var cake in cakes)
            {
                if (cake.CurrentPortionCount <= CheckoutAttributes.PortionCakeTypeThreshold)
                {
                    count++;
                }
            }

            return count;
        }

        public static float CakesPortionCount(List<Cake> cakes)
        {
            var portionCount = 0f;

            foreach (var cake in cakes)
            {
                if (cake.CurrentPortionCount > CheckoutAttributes.PortionCakeTypeThreshold)
                {
                    portionCount += cake.WholeStackCurrentPortionCount;
                }
            }

            return portionCount;
        }

        public static int CakesCount(List<Cake> cakes)
        {
            var count = 0;

            foreach (var cake in cakes)
            {
                if (cake.CurrentPortionCount > CheckoutAttributes.PortionCakeTypeThreshold)
                {
                    count++;
                }
            }

            return count;
        }

        public static float PortionCount(List<Cake> cakes)
        {
            return cakes.Sum(x => x.WholeStackCurrentPortionCount);
        }

        /// <summary>
        /// On a tie, Find returns the first cake with the maximum in list order.
        /// </summary>
        public static Cake FindBiggestCake(List<Cake> cakes)
        {
            if (cakes.Count == 0)
            {
                return null;
            }

            var maxPortionCount = cakes.Max(x => x.WholeStackCurrentPortionCount);
            return cakes.Find(x => x.WholeStackCurrentPortionCount == maxPortionCount);
        }

        public static BakingClient.IdentifyCakeTypesByClient GetDominant(List<Cake> cakes)
        {
            if (cakes.Count == 0)
            {
                return BakingClient.IdentifyCakeTypesByClient.Cake;
            }

            // A tie goes to Cookies: 6 cake portions against 6 cookie portions returns Cookies.
            if (CakesPortionCount(cakes) > CookiesPortionCount(cakes))
            {
                return BakingClient.IdentifyCakeTypesByClient.Cake;
            }

            return BakingClient.IdentifyCakeTypesByClient.Cookies;
        }

        public static bool IsAnyCakeOnCheckout()
        {
            // If services, the container or the stand is missing, the null-conditional chain gives
            // null and the method returns false instead of throwing.
            var checkoutStand = Game.KitchenServices?.ObjectContainer?.GetObject<BakingCheckoutStand>();
            return checkoutStand != null && checkoutStand.Cakes.Count > 0;
        }
    }
}
