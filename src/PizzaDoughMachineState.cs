using System;

/// <summary> Contains list of states for <see cref="PizzaDoughMachineController"/> </summary>
[Flags]
public enum PizzaDoughMachineState
{
	None = 0,
	Idle = 1,
	Blocked = 2,
	Unblocked = 4,
	Mixing = 8,
	Dividing = 0x10,
	Cleaning = 0x20
}
