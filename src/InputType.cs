/// <summary>
/// Categories of input, from Default and Always through clicks, cancel and throw, plus Empyt.
/// </summary>
public enum InputType
{
	Default,
	Always,
	Cancel,
	LeftClick,
	RightClick,
	AltClick,
	Throw,
	Empyt
}
