/*
 * Immutable outcome of a gacha run: unlock or upgrade, which recipe, and whether the
 * guaranteed-prize path produced it.
 */
namespace Sushi
{
    public readonly struct GachaResult
    {
        public GachaResultType Type { get; }
        public SushiRecipe Recipe { get; }
        public bool UsedGuaranteedPrize { get; }

        public GachaResult(GachaResultType type, SushiRecipe recipe, bool usedGuaranteedPrize = false)
        {
            Type = type;
            Recipe = recipe;
            UsedGuaranteedPrize = usedGuaranteedPrize;
        }
    }
}
