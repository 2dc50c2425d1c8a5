/// <summary>
/// Tilt callbacks with a begin duration, plus a preferred tilt time guarded by
/// HasPreferredTiltTime.
/// </summary>
public interface ITiltHandler
{
	bool HasPreferredTiltTime { get; }

	float PreferredTiltTime { get; }

	void OnTiltBegin(float duration);

	void OnTiltEnd();
}
