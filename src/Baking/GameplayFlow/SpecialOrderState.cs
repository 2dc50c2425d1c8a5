/*
 * Special order stages, valued zero to three: None, Pending, Ongoing, Archived.
 */
namespace Baking.GameplayFlow
{
	public enum SpecialOrderState
	{
		None,

		Pending,

		Ongoing,

		Archived
	}
}
