/*
 * Quest condition that passes, and reports the quest finished, while the player's active movable
 * is an infinite fluid product.
 */
using CS.Quests;

namespace Shelter.Tutorial
{
    public class CSQCHoldFluid : CSQuestCondition
    {
        public override bool Check()
        {
            bool isHoldingFluid = Player.Me.ActiveMovable != null && Player.Me.ActiveMovable is InfiniteFluidProduct;

            if (isHoldingFluid)
                InvokeOnAnyQuestFinished();

            return isHoldingFluid;
        }
    }
}
