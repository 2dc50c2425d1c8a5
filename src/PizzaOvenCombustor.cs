/*
 * A spawn point at the oven's firebox that takes firewood from the player's hand. A click with
 * acceptable firewood opens the door and drops the log on an inner spawn point. After half the
 * door time, the log is tweened to the end point and then removed, while its fuel is added to the
 * owner and FirewoodAdded is raised. Each frame a timer counts down and closes the door when it
 * runs out. The owner's fuel changes start flame sounds above a threshold.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DarkTonic.MasterAudio;
using Pizza;
using UnityEngine;
using Object = UnityEngine.Object;

public class PizzaOvenCombustor : SpawnPoint
{
	[Header("Pizza Oven Combustor")]
	[SerializeField]
	private PizzaOven owner;

	[SerializeField]
	private Transform woodEndMovePoint;

	[SerializeField]
	private float woodEndMoveTime = 2f;

	[SerializeField]
	private Transform closedDoor;

	[SerializeField]
	private Transform openDoor;

	[SerializeField]
	private Transform closedHandle;

	[SerializeField]
	private Transform openHandle;

	[SerializeField]
	private float openDoorTime = 1f;

	[SerializeField]
	private float timeToCloseAfterAdd = 1f;

	[SerializeField]
	private Rigidbody door;

	[SerializeField]
	private Switch valve;

	[SerializeField]
	private Rigidbody handle;

	[SerializeField]
	private float multipler = 2f;

	[SerializeField]
	private Material ovenMainMaterial;

	[SerializeField]
	private MeshRenderer ovenMainMeshRender;

	[SerializeField]
	private SpawnPoint dropToCombustorSpawnPoint;

	[SerializeField]
	private Transform soundPosition;

	[SerializeField]
	private string tutLocalizationKey = "tut_addtooven";

	[SerializeField]
	private float minimalFuelCountToStartFlameSound = 50f;

	[Header("Sounds")]
	[SerializeField]
	private List<string> fireSounds = new List<string>();

	[SerializeField]
	private string openDoorSound;

	[SerializeField]
	private string closeDoorSound;

	[SerializeField]
	private string addFireSound;

	[SerializeField]
	private string addFireSequenceSound;

	[SerializeField]
	private float delayAddFireSound = 1f;

	[SerializeField]
	private float delayAddFireSequence = 2f;

	private float timeToCloseDoor;

	private bool isOpened;

	/// <summary>
	/// A missing day flow counts as pizza time, so FreeTime is the only phase that blocks.
	/// </summary>
	public bool IsProperDayPhase => (Game.CurrentPizzaGameService.PizzaDayFlow?.Phase ?? PizzaDayPhase.PizzaTime) != PizzaDayPhase.FreeTime;

	public bool CanAddFuel
	{
		get
		{
			// An empty hand, valve mode 1 or the wrong day phase blocks fuelling.
			if (Player.Me.ActiveMovable == null || valve.Mode == 1 || !IsProperDayPhase)
			{
				return false;
			}
			if (Player.Me.ActiveMovable is Firewood firewood)
			{
				// Logs that would overflow are refused: with max 200, fuel 195 and a 10-fuel log,
				// 205 exceeds 200.
				if ((float)owner.MaxFuelValue < owner.CurrentFuel + firewood.FuelCount)
				{
					return false;
				}
				return true;
			}
			return false;
		}
	}

	public event Action FirewoodAdded;

	public override void Awake()
	{
		base.Awake();
		// A per-instance material, so changes to it do not alter the shared asset; the field then
		// points to that instance.
		ovenMainMeshRender.material = new Material(ovenMainMaterial);
		ovenMainMaterial = ovenMainMeshRender.material;
		owner.FuelChanged += delegate(float x)
		{
			CheckSound(x);
		};
	}

	public override void OnLeftClick()
	{
		if (!CanAddFuel)
		{
			return;
		}
		if (Player.Me.ActiveMovable is Firewood crFirewood)
		{
			// The log cannot break or be picked up again during the drop-and-move sequence.
			crFirewood.PhysicsController.CanBreak = false;
			crFirewood.cantPickup = true;
			OpenDoors();
			ResetDoorTimer();
			MasterAudio.PlaySound3DAtTransform(addFireSequenceSound, base.transform, 1f, null, delayAddFireSequence);
			LanleTix.Singleton<ActionsManager>.Me.Drop(dropToCombustorSpawnPoint, delegate
			{
				crFirewood.PhysicsController.MoveRigidbody.isKinematic = true;
				Game.Coroutines.StartWaitForSeconds(delegate
				{
					SetupBurnableItemIntoPlace(crFirewood, delegate
					{
						LanleTix.Singleton<ActionsManager>.Me.Remove(crFirewood);
					});
					owner.AddFuel(crFirewood.FuelCount);
					if (!string.IsNullOrEmpty(addFireSound))
					{
						MasterAudio.PlaySound3DAtTransformAndForget(addFireSound, soundPosition, 1f, null, delayAddFireSound);
					}
					this.FirewoodAdded?.Invoke();
				}, openDoorTime / 2f);
			});
		}
	}

	public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
	{
		Player player = Player.Me;
		if (player.ActiveMovable != null)
		{
			base.OnHover(over, beforeClick, lookForRange);
		}
	}

	private void SetupBurnableItemIntoPlace(IMovable movable, Action onComplete = null)
	{
		movable.PhysicsController.MoveRigidbody.DOMove(woodEndMovePoint.transform.position, woodEndMoveTime).OnComplete(delegate
		{
			onComplete?.Invoke();
		});
	}

	private void OpenDoors(Action onComplete = null)
	{
		door.DORotate(openDoor.transform.rotation.eulerAngles, openDoorTime).OnComplete(delegate
		{
			onComplete?.Invoke();
		});
		MasterAudio.PlaySound3DAtTransform(openDoorSound, this.transform);
	}

	private void CloseDoors(Action onComplete = null)
	{
		door.DORotate(closedDoor.transform.rotation.eulerAngles, openDoorTime).OnComplete(delegate
		{
			onComplete?.Invoke();
		});
		MasterAudio.PlaySound3DAtTransform(closeDoorSound, this.transform);
	}

	/// <summary>
	/// Each fire sound group not already playing starts at volume fuel/max, so fuel 100 of 200
	/// gives 0.5; nothing starts at or below the threshold, and this method never stops sounds.
	/// </summary>
	private void CheckSound(float fuelValue)
	{
		if (minimalFuelCountToStartFlameSound < fuelValue)
		{
			fireSounds.ForEach(delegate(string x)
			{
				if (!MasterAudio.IsSoundGroupPlaying(x))
				{
					MasterAudio.PlaySound3DAtTransformAndForget(x, soundPosition, fuelValue / owner.MaxFuelValue);
				}
			});
		}
	}

	public override void Update()
	{
		base.Update();
		ShowUI();
		DoorBehaviour();
	}

	private void ShowUI()
	{
		if (IsHovered && Player.Me.ActiveMovable != null && IsProperDayPhase)
		{
			Game.Input.LeftClick.GetButtonDown(true, tutLocalizationKey);
		}
	}

	/// <summary>
	/// The door closes once, on the first frame after the timer expires while it is open.
	/// </summary>
	private void DoorBehaviour()
	{
		if (timeToCloseDoor > 0f)
		{
			timeToCloseDoor -= Time.deltaTime;
		}
		else
		{
			if (isOpened)
			{
				CloseDoors();
			}
			isOpened = false;
		}
	}

	/// <summary>
	/// Every added log restarts the countdown, so adding logs quickly keeps the door open.
	/// </summary>
	private void ResetDoorTimer()
	{
		timeToCloseDoor = timeToCloseAfterAdd;
		isOpened = true;
	}
}
