/*
 * Tool identified by the ID of the loose product it uses.
 */
namespace Baking
{
	public interface IToppingTool
	{
		int LooseProductID { get; }
	}
}
