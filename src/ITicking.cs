/// <summary>
/// Update hook with no arguments, the untimed counterpart of ITickingWithDelta.
/// </summary>
public interface ITicking
{
	void Tick();
}
