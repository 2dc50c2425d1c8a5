/*
 * Reports a global ranking that is always the constant 1.
 */
namespace Baking.GameplayFlow
{
    public class BakingPlayerBakery
    {
        public int GlobalRanking => 1;
    }
}
