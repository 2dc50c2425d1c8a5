/// <summary>
/// Internal single-method contract for something that reacts to a click.
/// </summary>
internal interface ISimpleClickable
{
	void Click();
}
