/// <summary>
/// Something that may depend on power, with a settable flag and a switch-off call.
/// </summary>
public interface IPossibleDependOnPower
{
	bool DependOnPower { get; set; }

	void SwitchOff();
}
