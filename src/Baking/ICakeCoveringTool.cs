/*
 * Tool carrying portions of one cake covering. It reports the portion count, fullness and
 * emptiness, and can set or clear the covering definition.
 */
namespace Baking
{
	public interface ICakeCoveringTool
	{
		CakeCoveringDefinitionInstance CurrentCoveringDefinitionInstance { get; }
		bool CanHoldMorePortions { get; }
		int CurrentPortionCount { get; }
		bool IsFull { get; }
		bool IsEmpty { get; }

		void SetCakeCovering(CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance);
		void ClearCurrentCakeCoveringDefinition();
	}
}
