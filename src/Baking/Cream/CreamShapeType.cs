/*
 * Separates cream laid down as a line from cream placed as a shape.
 */
namespace Baking.Cream
{
	public enum CreamShapeType
	{
		Line,
		Shape
	}
}
