/*
 * Shows intercom bubble messages for pizza gameplay events. These are a no-orders reminder during
 * pizza time, end-of-sales and end-of-orders notices, a max-orders notice on bell clicks, and a
 * certificate notice when a diploma unlocks. Start subscribes to phase changes and the bell at
 * once, but to order and diploma events only after the pizza service reports it is initialized.
 * Every path is skipped while the tutorial controller is active, and daily flags and timers are
 * reset when pizza time begins.
 */
using System.Collections.Generic;
using Pizza;
using UnityEngine;

public class PizzaGameplayNotificationsTrigger : MonoBehaviour
{
	[SerializeField]
	private float notificationSecondsDuration = 15f;

	[SerializeField]
	private List<int> certificatesIDToAvoid = new List<int>();

	/// <summary>
	/// These are thresholds in seconds for the no-orders reminder. With the defaults, the first
	/// reminder needs at least 300 s since pizza time began and since the last order ended, plus at
	/// least 30 s left in the phase. Each repeat needs a further 300 s since the previous reminder.
	/// </summary>
	[SerializeField]
	private float noOrdersSecondsSinceBeginOfPizzaPhase = 300f;

	[SerializeField]
	private float noOrdersSecondsSineLastActiveOrder = 300f;

	[SerializeField]
	private float noOrdersSecondsSineLastNotification = 300f;

	[SerializeField]
	private float noOrdersSecondsToEndOfPizzaPhase = 30f;

	[SerializeField]
	private string endSalesLocalizationKey = "DLC_Pizza_bubble_endsales";

	[SerializeField]
	private string endOrdersLocalizationKey = "DLC_Pizza_bubble_endorders";

	[SerializeField]
	private string certificateLocalizationKey = "DLC_Pizza_bubble_certificate";

	[SerializeField]
	private string maxOrdersLocalizationKey = "DLC_Pizza_bubble_maxorders";

	[SerializeField]
	private string noOrdersLocalizationKey = "DLC_Pizza_bubble_noorders";

	private PizzaService PizzaService => Game.Services?.GetService<PizzaService>();

	private OrdersManager OrdersManager => PizzaService?.OrdersManager;

	private PlayerProgressManager PlayerProgress => PizzaService?.Progress;

	private PizzaDayFlowManager DayFlowManager => Game.CurrentPizzaGameService?.PizzaDayFlow;

	private PizzaTimeManager TimeManager => Game.CurrentPizzaGameService?.PizzaTime;

	private float TimeSinceStartOfPizzaTime { get; set; }

	private float TimeSinceLastOrderEnded { get; set; }

	private float TimeSinceLastNoOrdersNotification { get; set; }

	private bool NoOrdersNotificationTriggeredThisDay { get; set; }

	private bool EndSalesTriggeredThisDay { get; set; }

	protected virtual void Start()
	{
		// The check is polled until the pizza service exists and reports Initialized, because
		// OrdersManager and PlayerProgress are read through it.
		Game.Coroutines.StartWaitForPredicate(() => Game.Services?.GetService<PizzaService>()?.Initialized == true, delegate
		{
			if (OrdersManager != null)
			{
				OrdersManager.OrderEnded += HandleOnOrderEnded;
			}
			if (PlayerProgress != null)
			{
				PlayerProgress.DiplomaUnlocked += HandleOnDiplomaUnlocked;
			}
		}, 0f);
		if (DayFlowManager != null)
		{
			DayFlowManager.OnPhaseChanged += HandleOnPhaseChanged;
		}
		Bell bell = Game.KitchenServices.ObjectContainer?.GetObject<Bell>();
		if (bell != null)
		{
			bell.Clicked += HandlePizzaBellOnClicked;
		}
	}

	protected virtual void OnDestroy()
	{
		// Removing a handler that was never added has no effect on a C# event, so this also works
		// when the initialization wait never finished.
		if (OrdersManager != null)
		{
			OrdersManager.OrderEnded -= HandleOnOrderEnded;
		}
		if (DayFlowManager != null)
		{
			DayFlowManager.OnPhaseChanged -= HandleOnPhaseChanged;
		}
		if (PlayerProgress != null)
		{
			PlayerProgress.DiplomaUnlocked -= HandleOnDiplomaUnlocked;
		}
		Bell bell = Game.KitchenServices.ObjectContainer?.GetObject<Bell>();
		if (bell != null)
		{
			bell.Clicked -= HandlePizzaBellOnClicked;
		}
	}

	protected virtual void Update()
	{
		if (!(LanleTix.TemporalSingleton<PizzaTutorialController>.Me != null) || !LanleTix.TemporalSingleton<PizzaTutorialController>.Me.Active)
		{
			UpdateNoOrdersNotification();
		}
	}

	private void UpdateNoOrdersNotification()
	{
		// The order and phase timers grow by the simulation tick time, and only on frames that are
		// sim ticks. The reminder timer below grows by frame time, and only after the day's first
		// reminder.
		if (Game.KitchenServices.Stands.SimTick)
		{
			TimeSinceLastOrderEnded += Game.KitchenServices.Stands.SimTickTime;
			TimeSinceStartOfPizzaTime += Game.KitchenServices.Stands.SimTickTime;
		}
		if (NoOrdersNotificationTriggeredThisDay)
		{
			TimeSinceLastNoOrdersNotification += Time.deltaTime;
		}
		bool sinceLastOrderElapsed = TimeSinceLastOrderEnded >= noOrdersSecondsSineLastActiveOrder;
		bool sinceStartElapsed = TimeSinceStartOfPizzaTime >= noOrdersSecondsSinceBeginOfPizzaPhase;
		// Before the first reminder of the day this gate is open whatever the timer says, so the
		// timer only limits repeats.
		bool sinceLastNotificationElapsed = !NoOrdersNotificationTriggeredThisDay || TimeSinceLastNoOrdersNotification >= noOrdersSecondsSineLastNotification;
		// Example with the defaults: 320 s into pizza time, last order ended 310 s ago, no current
		// orders and 100 s left, so the reminder shows. It can show again only after another 300 s
		// of frame time while the same conditions hold.
		if (DayFlowManager != null && DayFlowManager.Phase == PizzaDayPhase.PizzaTime && OrdersManager != null && OrdersManager.CurrentOrders.Count == 0 && TimeManager != null && TimeManager.SecondsTillEndOfPizzaPhase >= noOrdersSecondsToEndOfPizzaPhase && sinceLastOrderElapsed && sinceStartElapsed && sinceLastNotificationElapsed)
		{
			TriggerNotification(noOrdersLocalizationKey);
			NoOrdersNotificationTriggeredThisDay = true;
			TimeSinceLastNoOrdersNotification = 0f;
		}
	}

	private void TriggerNotification(string localizationKey)
	{
		// Requires an intercom notice instance and an inactive tutorial, and skips only when the
		// same key is already on screen. A different key is still passed to ShowMessage while
		// another message is showing.
		if (!(LanleTix.TemporalSingleton<PizzaIntercomNotice>.Me == null) && (!(LanleTix.TemporalSingleton<PizzaTutorialController>.Me != null) || !LanleTix.TemporalSingleton<PizzaTutorialController>.Me.Active) && (!LanleTix.TemporalSingleton<PizzaIntercomNotice>.Me.IsShowingMessage || !(LanleTix.TemporalSingleton<PizzaIntercomNotice>.Me.CurrentMessageLocalizationKey == localizationKey)))
		{
			LanleTix.TemporalSingleton<PizzaIntercomNotice>.Me.ShowMessage(localizationKey, notificationSecondsDuration);
		}
	}

	private void HandleOnPhaseChanged(PizzaDayPhase pizzaDayPhase)
	{
		if (LanleTix.TemporalSingleton<PizzaTutorialController>.Me != null && LanleTix.TemporalSingleton<PizzaTutorialController>.Me.Active)
		{
			return;
		}
		// Fires on the first change to any phase other than PizzaTime since the flag was last
		// cleared. This includes such a change before the first pizza time.
		if (pizzaDayPhase != PizzaDayPhase.PizzaTime && !EndSalesTriggeredThisDay)
		{
			TriggerNotification(endSalesLocalizationKey);
			EndSalesTriggeredThisDay = true;
		}
		// Entering pizza time restarts the phase timer and clears both daily flags, but leaves
		// TimeSinceLastOrderEnded as it is.
		if (pizzaDayPhase == PizzaDayPhase.PizzaTime)
		{
			TimeSinceStartOfPizzaTime = 0f;
			NoOrdersNotificationTriggeredThisDay = false;
			EndSalesTriggeredThisDay = false;
		}
	}

	private void HandlePizzaBellOnClicked()
	{
		if (LanleTix.TemporalSingleton<PizzaTutorialController>.Me != null && LanleTix.TemporalSingleton<PizzaTutorialController>.Me.Active)
		{
			return;
		}
		// These checks are independent, so a single click can pass more than one key to
		// TriggerNotification.
		if (Game.CurrentPizzaGameService.PizzaDayFlow != null && Game.CurrentPizzaGameService.PizzaDayFlow.Phase == PizzaDayPhase.PizzaOverTime)
		{
			TriggerNotification(endSalesLocalizationKey);
		}
		if (Game.CurrentPizzaGameService.PizzaDayFlow != null && Game.CurrentPizzaGameService.PizzaDayFlow.Phase == PizzaDayPhase.FreeTime)
		{
			TriggerNotification(endOrdersLocalizationKey);
		}
		if (OrdersManager != null && !OrdersManager.OrderingEnabled)
		{
			TriggerNotification(maxOrdersLocalizationKey);
		}
	}

	private void HandleOnOrderEnded(PizzaOrder order)
	{
		if (LanleTix.TemporalSingleton<PizzaTutorialController>.Me != null && LanleTix.TemporalSingleton<PizzaTutorialController>.Me.Active)
		{
			return;
		}
		// Every ended order restarts the no-orders wait.
		TimeSinceLastOrderEnded = 0f;
		// After pizza time, the last remaining order ending shows the end-of-orders notice.
		if (OrdersManager != null && OrdersManager.CurrentOrders.Count <= 0 && DayFlowManager != null && DayFlowManager.Phase != PizzaDayPhase.PizzaTime)
		{
			TriggerNotification(endOrdersLocalizationKey);
		}
	}

	private void HandleOnDiplomaUnlocked(int id)
	{
		// Diploma ids listed in certificatesIDToAvoid raise no notice.
		if ((!(LanleTix.TemporalSingleton<PizzaTutorialController>.Me != null) || !LanleTix.TemporalSingleton<PizzaTutorialController>.Me.Active) && !certificatesIDToAvoid.Contains(id))
		{
			TriggerNotification(certificateLocalizationKey);
		}
	}
}
