/*
 * Holds the oven's fuel level, burns it down every frame, and turns it into heat for the heat
 * trigger through heatCurve. Every change made through the CurrentFuel setter is clamped to
 * 0..maxFuelValue, updates the trigger and raises FuelChanged, which the combustor and thermometer
 * listen to. While the max-fuel perk is unlocked, the getter reports 100 and burning stops;
 * unlocking the perk re-runs the change handler. The raw fuel value is saved and restored through
 * PizzaOvenSave.
 */
using System;
using System.Collections.Generic;
using Pizza;
using UnityEngine;

public class PizzaOven : MonoBehaviour, ISaveable
{
	public class PizzaOvenSave : ISavePack
	{
		public float CurrentFuel;

		public void AfterLoad()
		{
			// Restores fuel into the first PizzaOven found in the scene by search.
			GameObject.FindObjectOfType<PizzaOven>().SetFuel(CurrentFuel);
		}

		public void BeforeSave()
		{
		}

		/// <summary>
		/// Returns false because this pack carries no binary data.
		/// </summary>
		public bool BinaryData(out int id, out byte[] data)
		{
			data = null;
			id = int.MinValue;
			return false;
		}

		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{
		}
	}

	[SerializeField]
	private AnimationCurve heatCurve;

	[SerializeField]
	private HeatTrigger heatTrigger;

	[SerializeField]
	private float maxFuelValue = 200f;

	[SerializeField]
	private float fuelSubInOneSecond = 0.25f;

	private float currentFuel;

	private bool shouldFloorToStartOven;

	public const string OVEN_SANDBOX_SETTING_PREF = "pizza_sandbox_oven_setupPref";

	public Action<float> FuelChanged;

	public bool SaveInDefaultSave { get; }

	public int SavePriority { get; }

	private bool MaxFuelPerkEnabled
	{
		get
		{
			if (SkillSystem.TryGetPerkStatic<Pizza.MaxFuelPizzaPerk>(out var perk))
			{
				return perk.IsUnlock;
			}
			return false;
		}
	}

	public float CurrentFuel
	{
		get
		{
			// With the perk unlocked, 100 is reported whatever fuel is stored; the stored value
			// stays untouched for saving.
			if (!MaxFuelPerkEnabled)
			{
				return currentFuel;
			}
			return 100f;
		}
		private set
		{
			currentFuel = Mathf.Clamp(value, 0f, maxFuelValue);
			HandleFuelChange();
		}
	}

	/// <summary>
	/// The ratio is clamped before evaluation; with maxFuelValue 200 and fuel 50, the curve is read
	/// at 0.25.
	/// </summary>
	public float CurrentHeat => heatCurve.Evaluate(Mathf.Clamp01(CurrentFuel / maxFuelValue));

	public float MaxFuelValue
	{
		get
		{
			return maxFuelValue;
		}
	}

	/// <summary>
	/// Gives 100 divided by the curve value at 100, scaled by the stands' start tick time; returns
	/// 0 when the container, the stands or the oven are missing.
	/// </summary>
	public static float GetPizzaBakeTime()
	{
		if (Game.KitchenServices?.ObjectContainer != null && Game.KitchenServices.Stands != null)
		{
			PizzaOven pizzaOven = Game.KitchenServices.ObjectContainer.GetObject<PizzaOven>();
			if (pizzaOven != null)
			{
				float curveValueAt100 = pizzaOven.heatCurve.Evaluate(100f);
				return 100f / curveValueAt100 * Game.KitchenServices.Stands.startSimTickTime;
			}
		}
		return 0f;
	}

	private void Awake()
	{
		Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
		Game.SaveLoadManager.RegisterToSave(this);
	}

	private void Start()
	{
		if (SkillSystem.TryGetPerkStatic<Pizza.MaxFuelPizzaPerk>(out var perk))
		{
			perk.OnPerkUnlock += HandleFuelChange;
		}
	}

	private void Update()
	{
		ProcessTemperatureSub();
	}

	protected virtual void HandleFuelChange()
	{
		SetupHeat();
		this.FuelChanged?.Invoke(CurrentFuel);
	}

	private void OnDestroy()
	{
		Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
		Game.SaveLoadManager.UnregisterFromSave(this);
		if (SkillSystem.TryGetPerkStatic<Pizza.MaxFuelPizzaPerk>(out var perk))
		{
			perk.OnPerkUnlock -= HandleFuelChange;
		}
	}

	public void AddFuel(float count)
	{
		CurrentFuel += count;
	}

	public void SetFuel(float count)
	{
		CurrentFuel = count;
	}

	private void SetupHeat()
	{
		heatTrigger.constHeat = heatCurve.Evaluate(Mathf.Clamp01(CurrentFuel / maxFuelValue));
	}

	private void ProcessTemperatureSub()
	{
		// Skipped when empty or when the perk is unlocked. With rate 0.25 and simTickTimeMod 1,
		// one second of frames removes 0.25 fuel.
		if (!(currentFuel <= 0f) && !MaxFuelPerkEnabled && currentFuel > 0f)
		{
			AddFuel((0f - fuelSubInOneSecond) * Time.deltaTime * Game.KitchenServices.Stands.simTickTimeMod);
		}
	}

	/// <summary>
	/// Saves the raw field, not the perk-adjusted property.
	/// </summary>
	public ISavePack SaveYourself()
	{
		return new PizzaOvenSave
		{
			CurrentFuel = currentFuel
		};
	}
}
