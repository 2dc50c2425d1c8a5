/*
 * Tells the player once how many hours remain until the juror, computed as the juror's clock hour
 * minus the current game hour (15 - 12 gives "3h"), then finishes. It also finishes when no juror
 * action exists, skipping the message.
 */
using UnityEngine;

public class JurorExamNotification : BaseCsimEventAction
{
	private bool TimeNofiticationShown { get; set; }

	public string S_DishTimeInfo;

	public override void Initialize(CsimEventAction cEvent)
	{
		base.Initialize(cEvent);

		S_DishTimeInfo = cEvent.GetStringPropertyValue("S_DishTimeInfo");
		this.initialized = true;
	}

	public override void Update(float pTime)
	{
		if (!this.initialized)
		{
			return;
		}

		JurorExam action = LanleTix.Singleton<EventsManager>.Me.GetJurorAction();
		if (action != null)
		{
			if (!TimeNofiticationShown)
			{

				string[] S_ToTranslate = new string[]
				{
					(action.JurorClockTime - Game.CurrentGameService.Time.Hour) + "h"
				};
				LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent(S_DishTimeInfo, Intercom.Speaker.Manager, Intercom.Attitude.Neutral, S_ToTranslate, false);
				TimeNofiticationShown = true;
			}
		}

		this.EndAction();
		return;
	}

	public override void EndAction()
	{
		base.IsFinished = true;
	}
}
