/*
 * Base requirement that accepts every cake and describes itself with an empty string; subclasses
 * override both.
 */
namespace Baking.GameplayFlow
{
    [System.Serializable]
    public class BakingMiniChallengeRequirement
    {
        public virtual string GetDebugDescription()
        {
            return string.Empty;
        }

        public virtual bool CakeMeetRequirements(Cake cake)
        {
            return true;
        }
    }
}
