/*
 * Extensions for ProductPart that gather its tastes into one id-to-amount map and decide whether
 * the part can be blended.
 */
using Baking;
using LanleTix;

public static class ProductPartExtensions
{
    public static System.Collections.Generic.Dictionary<int, float> CondenseTastes(this ProductPart part)
    {
        var tastes = new System.Collections.Generic.Dictionary<int, float>();
        // The part's own quantity goes in unscaled, while taken flavours and virtual parts arrive
        // already divided by 100.
        tastes.SafeAdd(part.ID, part.Quantity);
        tastes.Add(part.stats.CondenseTakenFlavoursQuantity());
        foreach (var vpps in part.virtualProductPartStats)
        {
            tastes.Add(vpps.CondenseFlavourQuantity());
        }
        return tastes;
    }

    public static bool TryBlend(this ProductPart part, Container Container = null, GameLogicMode logic = GameLogicMode.Normal)
    {
        // Without a container nothing blends. In baking mode CanBlend decides; otherwise the
        // cutDestroyAndChangeToFluid flag answers.
        if (Container != null)
        {
            if (logic == GameLogicMode.Baking)
            {
                return part.CanBlend(Container);
            }
            return part.cutDestroyAndChangeToFluid;
        }

        return false;
    }
}
