/*
 * Source of a cake covering that can also apply it to a covering tool.
 */
namespace Baking
{
	public interface ICakeCoveringProvider
	{
		void ApplyCakeCoveringToTool(ICakeCoveringTool cakeCoveringTool);
		CakeCoveringDefinitionInstance GetCakeCoveringDefinitionInstance();
	}
}
