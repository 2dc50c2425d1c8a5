/// <summary>
/// Declares a single callback, HandleAfterLoadAll, that takes no arguments and returns nothing.
/// </summary>
public interface ILoadActionsHandler
{
	void HandleAfterLoadAll();
}
