/*
 * Finishes inside Initialize: it reads S_eventName and, when that is non-empty, asks EventsManager
 * to add that event for the next day.
 */
using UnityEngine;

public class QueueEventForNextDay : BaseCsimEventAction
{
	public string S_eventName;

	public override void Initialize(CsimEventAction cEvent)
	{
		base.Initialize(cEvent);
		S_eventName = cEvent.GetStringPropertyValue("S_eventName");
		this.EndAction();
	}

	public override void EndAction()
	{
		if (!string.IsNullOrEmpty(S_eventName))
		{
			LanleTix.Singleton<EventsManager>.Me.AddEventForNextDay(S_eventName);
		}
		base.IsFinished = true;
		base.EndAction();
	}
}
