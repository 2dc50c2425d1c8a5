/*
 * A clickable provider whose apply step does nothing and which reports no covering, so the money
 * check returns false for it.
 */
namespace Baking
{
    public class InfiniteCakeCoveringProvider : Clickable, ICakeCoveringProvider
    {
        public void ApplyCakeCoveringToTool(ICakeCoveringTool cakeCoveringTool)
        {
        }

        public CakeCoveringDefinitionInstance GetCakeCoveringDefinitionInstance()
        {
            return null;
        }
    }
}
