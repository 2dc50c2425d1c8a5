/*
 * Lets a Switch turn a fuel drain on the oven on and off; the drain runs from the game time
 * service's events rather than from frame time.
 */
using UnityEngine;

public class PizzaOvenValve : MonoBehaviour
{
	[SerializeField]
	private PizzaOven owner;

	[SerializeField]
	private Switch valve;

	[SerializeField]
	private float fuelSubValuePerInGameSeconds;

	private bool isTurnedOn;

	private void Start()
	{
		valve.OnSwitchMode += OnSwitchMode;
		valve.CanClick += CanClick;
		Game.CurrentGameService.Time.Register(TimeEventType.NextSecond, ProcessFuelSub);
	}

	/// <summary>
	/// The valve can be clicked only when it is not locked; both out values pick the cursor to
	/// show.
	/// </summary>
	public bool CanClick(out CustomCursor canClear, out CustomCursor cantClear)
	{
		canClear = CustomCursor.PizzaOvenValveSwitch;
		cantClear = CustomCursor.PizzaOvenValveCantSwitch;
		return !valve.LockState;
	}

	private void OnSwitchMode(int value)
	{
		// Flips the state on every switch, whatever mode value is passed.
		isTurnedOn = !isTurnedOn;
	}

	private void ProcessFuelSub(ITimeService timeManager)
	{
		Game.CurrentGameService.Time.Register(TimeEventType.NextMinute, ProcessFuelSub);
		// While on, each call removes the configured amount, and the oven setter keeps fuel from
		// falling below 0.
		if (isTurnedOn)
		{
			owner.AddFuel(0f - fuelSubValuePerInGameSeconds);
		}
	}
}
