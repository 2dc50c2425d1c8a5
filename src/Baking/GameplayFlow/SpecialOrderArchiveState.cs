/*
 * Archive outcome of a special order: none, completed or failed.
 */
namespace Baking.GameplayFlow
{
	public enum SpecialOrderArchiveState
	{
		None,
		Completed,
		Failed
	}
}
