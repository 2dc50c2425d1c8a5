/*
 * In-game clock exposing hour, minute and second, advanced by real seconds through UpdateDayTime,
 * with calls to prepare and start days and skip phases. Listeners register per TimeEventType, and
 * state is saved as an ISavePack and restored from a TimeManager save.
 */
using System;

public interface ITimeService : Initialization.IInitializable
{
	event Action OnNormalDayStart;

	int Hour { get; }

	int Minute { get; }

	int Second { get; }

	bool timeRunning { get; set; }

	ISavePack SaveYourself();

	void ApplySaveData(TimeManager.TimeManagerSave timeManagerSave);

	void PrepareNextDay();

	void StartDay();

	void SkipToNextDayPhase();

	void UpdateDayTime(float timeInRealSecondsSinceLastCheck);

	string GetHourMinuteString();

	void Register(TimeEventType type, Action<ITimeService> action);

	void Unregister(TimeEventType type, Action<ITimeService> action);
}
