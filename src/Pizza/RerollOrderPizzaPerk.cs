
/*
 * Lets the order reroll perk be used whenever the game is in sandbox state; otherwise the base
 * per-day rule decides.
 */
namespace Pizza
{
    public class RerollOrderPizzaPerk : MultiplePerDayPerk
    {
        public override bool CanBeUse
        {
            get
            {
                if (GameManager.Me.GameState.HasFlag(GameState.Sandbox))
                {
                    return true;
                }
                return base.CanBeUse;
            }
        }
    }
}
