/*
 * A carryable dummy item that holds the fuel it gives the oven, 10 by default.
 */
using UnityEngine;

public class Firewood : DummyMovable
{
	[SerializeField]
	private int fuelCount = 10;

	public int FuelCount => fuelCount;
}
