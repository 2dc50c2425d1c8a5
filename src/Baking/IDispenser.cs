namespace Baking
{
	/// <summary>
	/// Marks the kitchen objects that hand out baking supplies (covering dispensers, loose product
	/// dispensers, figurine drawers); tools ignore them as targets.
	/// </summary>
	public interface IDispenser
	{
	}
}
