/*
 * Reports the decoration phase a tool is assigned to.
 */
namespace Baking
{
	public interface IDecorationTool
	{
		DecorationPhase AssignDecorationPhase { get; }
	}
}
