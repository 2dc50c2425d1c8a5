/// <summary>
/// An IRotable whose rotation is set directly from one float input value.
/// </summary>
public interface IRotableByInput : IRotable
{
	void SetRotationByInput(float input);
}
