/// <summary>
/// Update hook that receives the elapsed time as a float argument.
/// </summary>
public interface ITickingWithDelta
{
	void Tick(float dt);
}
