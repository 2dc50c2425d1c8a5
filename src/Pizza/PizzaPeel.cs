/*
 * A carriable peel that holds at most one pizza on its main spawn point. While the pizza is
 * carried it is parented to the peel with its colliders on the Default layer, and on release they
 * go back to Ingredient. The pizza is released when the peel tilts past angleToDropPizza, when it
 * is thrown faster than forceRequiredToDropPizza, or when the put-down animation fires; in that
 * last case it is sent on to the decoration spot set earlier. Static events announce each attach
 * and detach, and a static check filters peel-to-container actions.
 */
using System;
using UnityEngine;
using LanleTix;

namespace Pizza
{
	public class PizzaPeel : MovableTool
	{
		[Header("PizzaPeel")]
		[SerializeField]
		private PizzaPeelAnimation pizzaPeelAnimation;
		[SerializeField]
		float forceRequiredToDropPizza;
		[SerializeField]
		private Transform onFloorRotation;

		[SerializeField]
		private float angleToDropPizza = 45f;

		[SerializeField]
		float PickUpSoundDelay;

		[SerializeField]
		string PickUpSoundName = "PizzaPickUpSound";

		[SerializeField]
		float PutDownSoundDelay;

		[SerializeField]
		string PutDownSoundName = "PizzaPutDownSound";

		[SerializeField]
		Collider[] peelColliders;

		public Collider[] PeelColliders => peelColliders;

		public PizzaBase AttachedPizza => attachedPizza;

		PizzaBase attachedPizza;

		public static event Action<PizzaPeel> PizzaAttached;
		public static event Action<PizzaPeel> PizzaDetached;

		protected PizzaPeelAnimation PizzaPeelAnimation => pizzaPeelAnimation;

		SpawnPoint currentPizzaDecorationSpot;

		public override bool CanPutOnFloor => this.AttachedPizza == null;

		public override void Awake()
		{
			base.Awake();
			Game.SaveLoadManager.RegisterToSave(this);
		}

		// Start is called before the first frame update
		void Start()
		{
			// These subscriptions are removed in OnDestroy; the put-down animation is what hands
			// the pizza off to the decoration spot.
			PizzaPeelAnimation.OnPutDownPizza += TryMovePizzaToSpawnPoint;
			this.OnThrew += OnThrow;
		}

		// Update is called once per frame
		public override void Update()
		{
			if (attachedPizza != null && ShouldDropPizza())
			{
				attachedPizza.ToggleColliders(true);
				UnattachPizzaFromPeel();			
			}
		}

		protected override void TryDisplayHint()
		{
			if (this.IsHovered && Player.Me.ActiveMovable.IsNull())
			{
				Game.Input.LeftClick.ShowUIHint("tut_pickup");
			}
		}

		bool ShouldDropPizza()
		{
			// Compares the spawn point's up axis with world up; at the default of 45, a peel
			// tilted 50 degrees drops its pizza.
			return Vector3.Angle(MainSpawnPoint.transform.up, Vector3.up) > angleToDropPizza;
		}

		/// <summary>
		/// Registers the pizza, parents it so it follows the peel and sets its rigidbody mode;
		/// UnattachPizzaFromPeel undoes these steps in the same order.
		/// </summary>
		public void AttachPizzaToPeel(PizzaBase pizza)
		{
			attachedPizza = pizza;
			MainSpawnPoint.RegisterMovable(pizza, false, false, true);
			attachedPizza.gameObject.transform.SetParent(MainSpawnPoint.transform);
			attachedPizza.SetRigidbody(true, true);

			foreach (var pizzaCollider in attachedPizza.PhysicsController.colliders)
			{
				pizzaCollider.gameObject.layer = LayerMask.NameToLayer("Default");
			}

			PizzaAttached?.Invoke(this);
		}

		public void UnattachPizzaFromPeel()
		{
			// With nothing attached it returns at once and no event fires.
			if (attachedPizza == null) return;

			MainSpawnPoint.UnregisterMovable(attachedPizza);
			attachedPizza.gameObject.transform.SetParent(null);
			attachedPizza.SetRigidbody(false, false);
			foreach (var pizzaCollider in attachedPizza.PhysicsController.colliders)
			{
				pizzaCollider.gameObject.layer = LayerMask.NameToLayer("Ingredient");
			}
			// The field is cleared before PizzaDetached fires, so listeners already see an empty
			// peel.
			attachedPizza = null;

			PizzaDetached?.Invoke(this);
		}

		public void SetCurrentPizzaDecorationSpot(SpawnPoint pizzaDecorationSpot)
		{
			currentPizzaDecorationSpot = pizzaDecorationSpot;
		}

		void TryMovePizzaToSpawnPoint()
		{
			// The reference is kept because detaching clears the field. With no spot set the pizza
			// is only released. Otherwise a collision prediction decides: no collision moves the
			// pizza to the spot, and a predicted collision leaves it released. Either way the spot
			// is cleared.
			PizzaBase movingPizza = attachedPizza;
			UnattachPizzaFromPeel();

			if (currentPizzaDecorationSpot != null)
				LanleTix.Singleton<ActionsManager>.Me.PredictCollision(movingPizza, currentPizzaDecorationSpot, (value) =>
				{
					if (value == false)
					{
						if (movingPizza != null)
							LanleTix.Singleton<ActionsManager>.Me.Move(movingPizza, currentPizzaDecorationSpot, () => { currentPizzaDecorationSpot = null; });
					}
					else
					{
						currentPizzaDecorationSpot = null;
					}
				});
		}
		

		public override void OnThrow()
		{
			// Only a throw faster than the threshold drops the pizza; a slower one keeps it on the
			// peel.
			if (this.PhysicsController.MoveRigidbody.velocity.magnitude > forceRequiredToDropPizza)
			{
				attachedPizza?.ToggleColliders(true);
				UnattachPizzaFromPeel();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			PizzaPeelAnimation.OnPutDownPizza -= TryMovePizzaToSpawnPoint;
			OnThrew -= OnThrow;
		}

		public override Quaternion GetMoveEndRotation(SpawnPoint spawnPoint)
		{
			// On table spawn points that are not pizza spawn points the peel is laid flat: the
			// player's look heading is kept and only the pitch comes from onFloorRotation.
			// MoveOffset uses the same condition.
			if(spawnPoint is TableSpawnPoint && !(spawnPoint is IPizzaSpawnPoint))
			{
				Vector3 eulerAngles = Player.Me.LookRotation.eulerAngles;
				eulerAngles.x = onFloorRotation.localEulerAngles.x;
				return Quaternion.Euler(eulerAngles);
			}

			return base.GetMoveEndRotation(spawnPoint);
		}

		public override Vector3 MoveOffset(SpawnPoint forThis)
		{
			if (forThis is TableSpawnPoint && !(forThis is IPizzaSpawnPoint))
			{
				return onFloorRotation.localPosition;
			}

			return base.MoveOffset(forThis);
		}

		public void PickUpPizza(PizzaBase pizza, Action onPickUpPizza, Action onAnimationEnd)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(PickUpSoundName, gameObject.transform, 1f, null, PickUpSoundDelay);
			this.PizzaPeelAnimation?.PickUpPizza(onAnimationEnd, onPickUpPizza);
			pizza.PlayPickUpAnimation();
		}

		public void PutDownPizza(PizzaBase pizza, Action onPutDownPizza, Action onAnimationEnd)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(PutDownSoundName, gameObject.transform, 1f, null, PutDownSoundDelay);
			this.PizzaPeelAnimation?.PutDownPizza(onAnimationEnd, onPutDownPizza);
			pizza.PlayPutDownAnimation();
		}

		public void PickUpPizzaNoAnimation(PizzaBase pizza, OnMoveEndCallback onPickUpPizza)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(PickUpSoundName, gameObject.transform, 1f, null, PickUpSoundDelay);
			LanleTix.Singleton<ActionsManager>.Me.Move(pizza, this.MainSpawnPoint, onPickUpPizza);
		}
		
		/// <summary>
		/// Returns false in two cases: an empty peel aimed at a plate without a pizza, and a loaded
		/// peel aimed at a plate that already has one. A loaded peel aimed at any other container
		/// defers to SpawnPoint.CheckDestination; missing data, no peel or no container allows the
		/// action.
		/// </summary>
		public static bool CheckStrategyContextObjects(
			ContextObjectData srcObjectData,
			ContextObjectData dstObjectData)
		{
			if (srcObjectData == null || dstObjectData == null) return true;

			var pizzaPeel = srcObjectData.GetComponent<PizzaPeel>();
			var container = dstObjectData.GetComponent<Container>();

			if (pizzaPeel != null && pizzaPeel.AttachedPizza == null && container != null)
			{
				if (container is PizzaPlate plate)
				{
					if (!plate.HasPizza)
					{
						return false;
					}
				}
			}
			
			if (pizzaPeel != null && pizzaPeel.AttachedPizza != null && container != null)
			{
				if (container is PizzaPlate plate)
				{
					if (plate.HasPizza)
					{
						return false;
					}
				}
			}

			if (!(pizzaPeel != null &&
			      pizzaPeel.AttachedPizza != null &&
			      container != null))
				return true;

			return SpawnPoint.CheckDestination(pizzaPeel.AttachedPizza, container.MainSpawnPoint);
		}
	}
}
