/*
 * Extension checks for whether a fluid holds the batter flavour and whether a product part can be
 * blended in a container.
 */
using UnityEngine;

namespace Baking
{
    public static class BakingProductExtensions
    {
        public static bool MixtureIsButter(this ProductPartStats fluid)
        {
            return fluid.takenFlavours.ContainsKey(Game.Configurations.Baking.Common.BatterID);
        }

        /// <summary>
        /// Parts that are not loose products use their cutDestroyAndChangeToFluid flag. A loose
        /// product blends only if the container has a fluid whose taken tastes do not evaluate to a
        /// LooseProduct result.
        /// </summary>
        public static bool CanBlend(this ProductPart productPart, Container container)
        {
            var result = productPart.cutDestroyAndChangeToFluid;
            if (productPart.stats.type == ProductType.LooseProduct)
            {
                result = false;
                var fluid = container.GetFluid();

                if (fluid != null)
                {
                    if (Game.Configurations.Baking.Common.EvaluateBlendOutput(fluid.GetTakenTastesBakingStats()) == KneadingResult.LooseProduct)
                        return false;

                    return true;
                }
            }

            return result;
        }
        
    }
}
