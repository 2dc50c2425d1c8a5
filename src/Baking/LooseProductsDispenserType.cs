/*
 * Dispenser side flags: Unknown is zero, DecorationSide is 2 and PantrySide is 4, so both sides
 * together give 6.
 */
namespace Baking
{
	using System;

	[Flags]
	public enum LooseProductsDispenserType
	{
		Unknown,
		DecorationSide = 1 << 1,
		PantrySide = 1 << 2
	}
}
