/*
 * State of one decoration phase: still waiting, skipped, or finished.
 */
namespace Baking
{
	public enum DecorationPhaseState
	{
		Waiting,
		Skipped,
		Finished
	}
}
