/// <summary>
/// How a switch is operated: twist, press or switch.
/// </summary>
public enum SwitchUsage
{
	Twist,
	Press,
	Switch
}
