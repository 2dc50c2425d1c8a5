using System;
using System.Collections;
using System.Linq;
using UnityEngine;

using LanleTix;

using Pizza;

/// <summary>
/// Context strategy that rolls dough into a raw pizza.
/// </summary>
public class RollingDoughStrategy : BaseContextStrategy
{
	/// <summary>
	/// Event runs after dough rolling.
	/// </summary>
	public static event Action<int, PizzaSize> PizzaRolled = null;

	//========================================
	// PROPERTIES

	protected float Context_RegisterToSpawnpoint { get; set; }

	//--------------------------------------
	// Spawn Targets

	protected Vector3 Context_TargetPosition { get; set; }
	protected Vector3 Context_TargetRotation { get; set; }

	//--------------------------------------

	protected PizzaDough PizzaDough { get; set; }
	protected PizzaTransformation PizzaTransformation { get; set; }
	protected RollingPin RollingPin { get; set; }

	//========================================
	// PUBLIC METHODS

	/// <summary>
	/// Executes for adding to target of the strategy chain.
	/// </summary>
	/// <param name="srcData">Object from request action.</param>
	/// <param name="destData">Object from target action.</param>
	/// <param name="strategy">Strategy context.</param>
	/// <param name="callback">Callback Action for automatic strategy execution.</param>
	public override BaseContextStrategy ExecuteContext(
		ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
	{
		// base call
		base.ExecuteContext(srcData, destData, strategy, callback);

		// get properties
		this.Context_RegisterToSpawnpoint = this.GetFloatPropertyValue(strategy, "Context_RegisterToSpawnpoint");

		// get component
		this.RollingPin = this.SrcData.GetComponent<RollingPin>();
		this.PizzaDough = this.DestData.GetComponent<PizzaDough>();
		this.PizzaTransformation = this.DestData.GetComponentInChildren<PizzaTransformation>();

		// start routine
		this.StartCoroutine(this.RollingCoroutine(() =>
		{
			// initialize strategy
			this.Initialize(true);
		}));

		// return this
		return this;
	}

	//========================================
	// PRIVATE METHODS

	/// <summary>
	/// Strategy effect coroutine.
	/// </summary>
	protected virtual IEnumerator RollingCoroutine(Action callback)
	{
		// get targer position and rotation
		var position = this.Context_TargetPosition;
		var rotation = Quaternion.Euler(this.Context_TargetRotation);

		// get start time
		var startTime = Time.time;

		// play rolling animation
		var clip = this.RollingPin.PlayRollingAnimation();

		// play dough transformation
		this.PizzaTransformation?.BeginDoughTransformation(this.PizzaDough);
		// When no transformation child exists the colour comes straight from the dough; it is read
		// before the dough object is destroyed.
		var color = this.PizzaTransformation?.DoughColor ?? this.PizzaDough.GetDoughColor();

		// Everything below waits for the length of the rolling clip, so the dough swap happens
		// when the animation ends.
		yield return Game.Coroutines.StartWaitForSeconds(() =>
		{
			// stop rolling animations
			this.RollingPin.StopAnimations();

			// close haps openned during rolling
			ContextStrategyController.Me.CloseCurrentContext();

			// destroy dough
			Destroy(this.DestData.gameObject);

			// unregister
			var spawnPoint = this.PizzaDough?.OwnerSpawnPoint;
			// The spawn point is read from the dough before unregistering, so the same point can
			// receive the raw pizza below.
			spawnPoint?.UnregisterMovable(this.PizzaDough, false);

			// A raw pizza is generated only when the dough had a transformation child; without one
			// the dough is destroyed and nothing replaces it.
			if (this.PizzaTransformation != null)
			{
				// generate raw pizza
				var raw = Game.Services.GetService<PizzaService>().PizzaGenerator.GenerateRawPizza(this.PizzaDough);

				// set transform
				raw.transform.position = this.DestData.transform.position;
				raw.transform.rotation = this.DestData.transform.rotation;

				// move
				if (this.Context_RegisterToSpawnpoint > 0f)
				{
					// The raw pizza is moved to the dough's former spawn point only when the
					// strategy property is positive; zero or negative leaves it where the dough
					// was.
					ActionsManager.Me.Move(raw, spawnPoint);
				}

				if (raw is not null)
				{
					// The size is taken from the dough's volume level, not from the generated
					// pizza.
					RollingDoughStrategy.PizzaRolled?.Invoke(raw.PizzaDoughStats.RecipeID, PizzaDoughExtensions.GetPizzaSizeFromVolumeLevel(this.PizzaDough.VolumeLevel));
				}
			}

			// The callback runs after the swap, so Initialize(true) never sees the dough still
			// present.
			callback?.Invoke();
		}, clip.length);
	}

	/// <summary>
	/// Occurrs on end strategy.
	/// </summary>
	protected override void OnComplete()
	{
		// Exceptions from the base completion or the coroutine stop are swallowed so that
		// completion never throws.
		try
		{
			// base call
			base.OnComplete();

			this.StopAllCoroutines();
		}
		catch
		{
		}
	}
}
