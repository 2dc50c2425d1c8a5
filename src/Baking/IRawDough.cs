/*
 * Raw dough with a millilitre volume and ingredients keyed by integer ID; subtracting volume
 * returns an ingredient map.
 */
namespace Baking
{
	using System.Collections.Generic;

	public interface IRawDough
	{
		float MillilitersVolume { get; }
		Dictionary<int, float> DoughIngredients { get; }

		Dictionary<int, float> SubtractVolume(float millilitersVolume);
	}
}
