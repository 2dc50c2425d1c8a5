/*
 * Bit-flag decoration phases that combine in one value, so Filling plus Topping gives 9.
 */
namespace Baking
{
	using System;

	[Flags]
	public enum DecorationPhase
	{
		None = 0,
		Filling = 1 << 0,
		Frosting = 1 << 1,
		Stacking = 1 << 2,
		Topping = 1 << 3,
		WhippedCream = 1 << 4,
		AdditionalObjects = 1 << 5,
		Photo = 1 << 6
	}
}
