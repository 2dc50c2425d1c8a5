/*
 * Finishes once the game's current day time equals the type read from F_dayTimeToWaitFor, which is
 * stored as a float and cast through int to the enum. Update polls the clock on each call.
 */
using UnityEngine;

public class WaitForDayTime : BaseCsimEventAction
{
	public DayTimeType F_dayTimeToWaitFor;

	public override void Initialize(CsimEventAction cEvent)
	{
		F_dayTimeToWaitFor = (DayTimeType)(int)cEvent.GetFloatPropertyValue("F_dayTimeToWaitFor");
		base.Initialize(cEvent);
	}


	public override void EndAction()
	{
		base.IsFinished = true;
		base.EndAction();
	}

	public override void Update(float pTime)
	{
		if (Game.CurrentClassicGameService.StandardTime.GetCurrentDayTime == F_dayTimeToWaitFor)
		{
			this.EndAction();
		}
	}
}
