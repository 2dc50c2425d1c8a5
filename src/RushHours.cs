/*
 * Runs a rush-hour event across the serve period. The first initialized Update announces the start
 * and calls RushTimeEvent on RecipesManager, and once ServeTime passes the serve-period length,
 * EndAction announces the end. It then counts today's recipe history entries that needed a refund,
 * adding praise for zero or a warning for five or more; counts from one to four get no extra
 * message.
 */
using System;
using System.Linq;
using UnityEngine;
using WI;

public class RushHours : BaseCsimEventAction
{
	public string S_StartEventInfo0;
	public string S_NoRefundInfo;
	public string S_ManyRefundInfo;
	public string S_EndEventInfo0;
	private bool startEventShowed;


	public override void Initialize(CsimEventAction cEvent)
	{
		base.Initialize(cEvent);
		S_StartEventInfo0 = cEvent.GetStringPropertyValue("S_StartEventInfo0");

		S_NoRefundInfo = cEvent.GetStringPropertyValue("S_NoRefundInfo");
		S_ManyRefundInfo = cEvent.GetStringPropertyValue("S_ManyRefundInfo");
		S_EndEventInfo0 = cEvent.GetStringPropertyValue("S_EndEventInfo0");
		this.initialized = true;
	}

	public override void Update(float pTime)
	{
		if (!this.initialized)
		{
			return;
		}

		if (!startEventShowed)
		{
			LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent(S_StartEventInfo0, Intercom.Speaker.Manager, Intercom.Attitude.Neutral, null, false);
			startEventShowed = true;
			LanleTix.TemporalSingleton<RecipesManager>.Me.RushTimeEvent();
			Debug.Log("Start Event: RushTime"); 
		}

		// IsFinished stops the end messages from repeating on later calls.
		if (!IsFinished && LanleTix.TemporalSingleton<RecipesManager>.Me.ServeTime > Game.CurrentClassicGameService.StandardTime.GetServePeriodTimeInSeconds())
		{
			EndAction();
		}
	}

	public override void EndAction()
	{
		LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent(S_EndEventInfo0, Intercom.Speaker.Manager, Intercom.Attitude.Neutral, null, false);

		// Only entries whose dayNum matches PlayerStats.Me.DayNum are counted.
		int countRefunds = PlayerStats.Me.recipesHistory.Where(rh => rh.dayNum == PlayerStats.Me.DayNum && rh.refundNeeded).Count();

		if (countRefunds == 0) {
			LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent(S_NoRefundInfo, Intercom.Speaker.Manager, Intercom.Attitude.Positive, null, false);
		} else if (countRefunds >= 5)
        {
			LanleTix.Singleton<EventsManager>.Me.CreateIntercomCustomEvent(S_ManyRefundInfo, Intercom.Speaker.Manager, Intercom.Attitude.Negative, null, false);
		}

		this.IsFinished = true;
	}



}
