/// <summary>
/// Custom switch roles, None as the default value, covering pizza machines, the oven valve and the
/// satellite.
/// </summary>
public enum SwitchCustomType
{
	None,
	PizzaDoughMachineBlock,
	PizzaDoughMachineStart,
	PizzaDoughMachineClear,
	PizzaOvenValve,
	SatelliteSwitch
}
