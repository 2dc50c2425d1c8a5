/*
 * Flag set of game modes. Many modes, including PelneLor and every sandbox variant, carry bit 1,
 * so HasFlag(Sandbox) is true for them.
 */
using System;

[Flags]
public enum GameState
{
	/// <summary>
	/// Menu and None share 0, so HasFlag with either returns true for every value.
	/// </summary>
	Menu = 0,
	None = 0,
	Sandbox = 1,
	Career = 2,
	CookingSchool = 5,
	EmptyGame = 8,
	PelneLor = 0x11,
	Leaderboards = 0x21,
	ChristmasDinner = 0x41,
	SuperhotMode = 0x81,
	Baking = 0x100,
	BakingSandbox = 0x101,
	Pizza = 0x200,
	PizzaSandbox = 0x201,
	Shelter = 0x400,
	ShelterSandbox = 0x401,
	Sushi = 0x800,
	SushiSandbox = 0x801
}
