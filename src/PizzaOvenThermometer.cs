/*
 * Turns the oven's thermometer pointer to an angle between the start and end values, chosen by the
 * curve from the fuel ratio, once at Start and on each fuel change.
 */
using DG.Tweening;
using UnityEngine;

public class PizzaOvenThermometer : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve fuelToAngleLerpValue;

	[SerializeField]
	private PizzaOven owner;

	[SerializeField]
	private Transform temperaturePointer;

	[SerializeField]
	private Vector3 startAngleValue = Vector3.zero;

	[SerializeField]
	private Vector3 endAngleValue = new Vector3(0f, 210f, 0f);

	[SerializeField]
	private float pointerLerpTime = 0.5f;

	private void Awake()
	{
		owner.FuelChanged += OnFuelChange;
	}

	private void Start()
	{
		OnFuelChange(owner.CurrentFuel);
	}

	private void OnFuelChange(float newFuelValue)
	{
		// Reads owner.CurrentFuel rather than the argument, so the perk-adjusted value is used.
		// With default angles and a curve result of 0.5, the pointer turns to Y 105.
		temperaturePointer.DOLocalRotate(Vector3.Lerp(startAngleValue, endAngleValue, fuelToAngleLerpValue.Evaluate(owner.CurrentFuel / owner.MaxFuelValue)), pointerLerpTime);
	}

	private void OnDestroy()
	{
		if (owner != null)
		{
			owner.FuelChanged -= OnFuelChange;
		}
	}
}
