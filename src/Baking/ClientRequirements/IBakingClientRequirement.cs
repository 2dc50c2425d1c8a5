/*
 * One client condition that reports whether a given cake satisfies it.
 */
namespace Baking.ClientRequirements
{
	public interface IBakingClientRequirement
	{
		bool IsCakeMeetRequirement(Cake cake);
	}
}
