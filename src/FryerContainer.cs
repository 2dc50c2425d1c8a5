/// <summary>
/// Container subtype that adds no members of its own.
/// </summary>
public class FryerContainer : Container
{

}
