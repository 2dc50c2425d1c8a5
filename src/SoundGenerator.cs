/// <summary>
/// Anything that can play a sound through one call.
/// </summary>
public interface SoundGenerator
{
	void PlaySound();
}
