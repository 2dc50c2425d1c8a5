/*
 * Collects movables inserted through a lid and fires them one at a time out of a tube with a
 * physics impulse. Insertion moves an object to insertObjectSpawnPoint, whose registration event
 * queues it and reparents it under insertedObjectsParent. Turning the launch switch on starts a
 * coroutine that waits a start delay, then dequeues and launches one object per interval. The loop
 * pauses while the tube changes direction and switches the launcher off when the queue is empty;
 * an empty launcher switches itself off after one second. Before each impulse, the object is
 * detached from the spawn point, the save system and the launcher's own colliders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using DarkTonic.MasterAudio;
using UnityEngine;

public class ObjectsLauncherController : Clickable, ISaveable
{
	/// <summary>
	/// Raised after each object receives its launch impulse.
	/// </summary>
	public Action OnLaunch;

	/// <summary>
	/// DummyMovable ids listed here are accepted by InsertMovable without being moved.
	/// </summary>
	[SerializeField]
	private List<int> forbiddenDummyMovablesIds = new List<int>();

	[SerializeField]
	private List<Collider> selfColliders = new List<Collider>();

	[SerializeField]
	private int globalUniqueId;

	[SerializeField]
	private ObjectsLauncherAnimator launcherAnimator;

	[SerializeField]
	private SpawnPoint insertObjectSpawnPoint;

	[SerializeField]
	private Switch launchSwitch;

	[SerializeField]
	private Transform insertedObjectsParent;

	[SerializeField]
	private Switch launchingTubeDirectionSwitch;

	[SerializeField]
	private float launchStartSecondsDelay = 4f;

	[SerializeField]
	private float launchSecondsInterval = 2f;

	[SerializeField]
	private Vector2 launchForcePerMassMultiplierRange = new Vector2(1f, 2f);

	[SerializeField]
	private Transform launchSetup;

	[SerializeField]
	private bool overrideDrag;

	[SerializeField]
	private float overridenDrag = 1f;

	[Header("Sounds")]
	[SerializeField]
	private string shotSound;

	[SerializeField]
	private float shotSoundDelay;

	[SerializeField]
	private string workSound;

	[SerializeField]
	private float workSoundDelay;

	[SerializeField]
	private string switchOffSound;

	[SerializeField]
	private float switchOffDelay;

	[SerializeField]
	private string switchOnSound;

	[SerializeField]
	private float switchOnDelay;

	[SerializeField]
	private string directionChangeSound;

	[SerializeField]
	private float directionChangeSoundDelay;

	/// <summary>
	/// Objects registered at the insert point, launched in insertion order.
	/// </summary>
	private Queue<IMovable> insertedMovables = new Queue<IMovable>();

	private bool isLaunching;

	/// <summary>
	/// Set while the tube turns to a new direction; the launch loop waits until the animation
	/// callback clears it.
	/// </summary>
	private bool launchingHalted;

	private Coroutine launchingCoroutineHandler;

	private Coroutine autoSwitchOffCoroutine;

	public SpawnPoint InsertObjectSpawnPoint => insertObjectSpawnPoint;

	public int GlobalUniqueId => globalUniqueId;

	/// <summary>
	/// Sounds play when there is no shelter sound manager or when it reports outdoors.
	/// </summary>
	private bool shouldPlaySound => LanleTix.TemporalSingleton<Shelter.Sounds.ShelterSoundsManager>.Me == null || LanleTix.TemporalSingleton<Shelter.Sounds.ShelterSoundsManager>.Me.IsOutdoor;

	public bool SaveInDefaultSave => false;

	public int SavePriority => 999;

	public ISavePack SaveYourself()
	{
		// Only the id, the launching flag and the tube mode are saved; queued objects are not part
		// of this pack.
		return new ObjectsLauncherSaveData(globalUniqueId, isLaunching, launchingTubeDirectionSwitch.Mode);
	}

	public void ApplyLoad(ObjectsLauncherSaveData saveData)
	{
		// The tube snaps to its saved direction without animation, and a launcher saved mid-launch
		// drives its switch to the modeCount mode.
		launcherAnimator.SwitchLaunchingTubeDirectionImmediate(saveData.tubeDirectionModeIndex);
		launchingTubeDirectionSwitch.Mode = saveData.tubeDirectionModeIndex;
		if (saveData.isLaunching)
		{
			launchSwitch.Mode = launchSwitch.modeCount;
		}
	}

	/// <summary>
	/// Clicks with an empty hand are ignored. Context strategies are tried with the held object as
	/// source first, then with the launcher as source.
	/// </summary>
	public override void OnLeftClick()
	{
		IMovable activeMovable = Player.Me.ActiveMovable;
		if (activeMovable == null)
		{
			return;
		}
		ContextObjectData heldContextData = activeMovable.gameObject.GetComponent<ContextObjectData>();
		ContextObjectData launcherContextData = GetComponent<ContextObjectData>();
		ContextStrategyController me = LanleTix.Singleton<ContextStrategyController>.Me;
		if (me.IsAvailableContext(heldContextData, launcherContextData, null))
		{
			me.Execute(heldContextData, launcherContextData);
		}
		else if (me.IsAvailableContext(launcherContextData, heldContextData, null))
		{
			me.Execute(launcherContextData, heldContextData);
		}
	}

	public void InsertMovable(IMovable movable, Action finished = null, Action interrupted = null)
	{
		// A forbidden dummy reports finished at once and is not moved or animated.
		if (movable is DummyMovable dummyMovable && forbiddenDummyMovablesIds.Contains(dummyMovable.id))
		{
			finished?.Invoke();
			return;
		}
		// A container is moved itself only when ClearMovableContains returns false for the insert
		// point.
		if (movable is Container container)
		{
			if (!container.ClearMovableContains(insertObjectSpawnPoint))
			{
				LanleTix.Singleton<ActionsManager>.Me.Move(movable, insertObjectSpawnPoint);
			}
		}
		else
		{
			LanleTix.Singleton<ActionsManager>.Me.Move(movable, insertObjectSpawnPoint);
		}
		// The lid opens and then closes; finished is raised once the closing ends (or a new opening
		// cuts it short), and interrupted only by the opening step.
		launcherAnimator.OpenLid(delegate
		{
			launcherAnimator.CloseLid(delegate
			{
				finished?.Invoke();
			});
		}, interrupted);
	}

	public override void Awake()
	{
		base.Awake();
		Game.KitchenServices.ObjectContainer.RegisterObject(this);
		Game.SaveLoadManager.RegisterToSave(this);
	}

	/// <summary>
	/// Each subscription is paired with a removal in OnDisable, so a disabled launcher ignores
	/// registrations and switch changes.
	/// </summary>
	protected virtual void OnEnable()
	{
		insertObjectSpawnPoint.MovableRegistered += HandleOnMovableRegistered;
		launchingTubeDirectionSwitch.OnSwitchMode += LaunchingTubeDirectionSwitchHandleOnSwitchMode;
		launchSwitch.OnSwitchOn += LaunchSwitchHandleOnSwitchOn;
		launchSwitch.OnSwitchOff += LaunchSwitchHandleOnSwitchOff;
	}

	protected virtual void OnDisable()
	{
		insertObjectSpawnPoint.MovableRegistered -= HandleOnMovableRegistered;
		launchingTubeDirectionSwitch.OnSwitchMode -= LaunchingTubeDirectionSwitchHandleOnSwitchMode;
		launchSwitch.OnSwitchOn -= LaunchSwitchHandleOnSwitchOn;
		launchSwitch.OnSwitchOff -= LaunchSwitchHandleOnSwitchOff;
	}

	protected virtual void OnDestroy()
	{
		Game.KitchenServices.ObjectContainer.UnRegisterObject(this);
		Game.SaveLoadManager.UnregisterFromSave(this);
	}

	/// <summary>
	/// Driven by the insert spawn point's MovableRegistered event, so every object registered there
	/// is queued, even one that did not come through InsertMovable.
	/// </summary>
	private void HandleOnMovableRegistered(IMovable movable)
	{
		insertedMovables.Enqueue(movable);
		movable.gameObject.transform.SetParent(insertedObjectsParent, worldPositionStays: true);
	}

	/// <summary>
	/// Any direction change halts launching until the tube animation reports completion.
	/// </summary>
	private void LaunchingTubeDirectionSwitchHandleOnSwitchMode(int currentMode)
	{
		launchingHalted = true;
		MasterAudio.PlaySound3DAtTransform(directionChangeSound, base.transform, 1f, null, directionChangeSoundDelay);
		launcherAnimator.SwitchLaunchingTubeDirection(currentMode, delegate
		{
			launchingHalted = false;
		});
	}

	/// <summary>
	/// With an empty queue, one automatic switch-off is scheduled after one second unless one is
	/// already pending. With queued objects, a pending switch-off is cancelled and the launch loop
	/// starts.
	/// </summary>
	private void LaunchSwitchHandleOnSwitchOn()
	{
		MasterAudio.PlaySound3DAtTransform(switchOnSound, base.transform, 1f, null, switchOnDelay);
		if (insertedMovables.Count < 1 && autoSwitchOffCoroutine == null)
		{
			autoSwitchOffCoroutine = Game.Coroutines.StartWaitForSeconds(delegate
			{
				launchSwitch.SwitchOff();
				autoSwitchOffCoroutine = null;
			}, 1f);
		}
		else if (insertedMovables.Count > 0)
		{
			if (autoSwitchOffCoroutine != null)
			{
				Game.Coroutines.StopCoroutine(autoSwitchOffCoroutine);
			}
			launchingCoroutineHandler = Game.Coroutines.StartCoroutine(LaunchingRoutine());
		}
	}

	/// <summary>
	/// Stops the work sound, the vibrations and any running launch loop; only the switch-off sound
	/// is gated by shouldPlaySound.
	/// </summary>
	private void LaunchSwitchHandleOnSwitchOff()
	{
		MasterAudio.StopSoundGroupOfTransform(base.transform, workSound);
		if (shouldPlaySound)
		{
			MasterAudio.PlaySound3DAtTransform(switchOffSound, base.transform, 1f, null, switchOffDelay);
		}
		if (launchingCoroutineHandler != null)
		{
			Game.Coroutines.StopCoroutine(launchingCoroutineHandler);
		}
		launcherAnimator.StopVibrations();
		isLaunching = false;
	}

	/// <summary>
	/// With delays of 4 and 2 seconds, three queued objects leave at about 4, 6 and 8 seconds plus
	/// any halt time, and the switch turns off at about 10. The queue count is checked on every
	/// pass, so objects added mid-loop are launched too.
	/// </summary>
	private IEnumerator LaunchingRoutine()
	{
		isLaunching = true;
		launcherAnimator.StartVibrations();
		MasterAudio.PlaySound3DAtTransform(workSound, base.transform, 1f, null, workSoundDelay);
		yield return new WaitForSeconds(launchStartSecondsDelay);
		while (insertedMovables.Count > 0)
		{
			while (launchingHalted)
			{
				yield return null;
			}
			LaunchNextMovableInQueue();
			yield return new WaitForSeconds(launchSecondsInterval);
		}
		MasterAudio.StopSoundGroupOfTransform(base.transform, workSound);
		launcherAnimator.StopVibrations();
		launchSwitch.SwitchOff();
		isLaunching = false;
	}

	/// <summary>
	/// The object is freed from the spawn point and save system, and stops colliding with the
	/// launcher, before it is repositioned and pushed.
	/// </summary>
	private void LaunchNextMovableInQueue()
	{
		IMovable movable = insertedMovables.Dequeue();
		UnregisterMovableFromSpawnPoint(movable);
		IgnoreCollisionsWithMovable(movable);
		UnregisterMovableFromSave(movable);
		SetupMovableBeforeLaunch(movable);
		LaunchMovable(movable);
	}

	/// <summary>
	/// UnregisterMovable takes no argument, so the spawn field is pointed at this object first; an
	/// ObjectsLauncherSpawnPoint clears that field after every registration.
	/// </summary>
	private void UnregisterMovableFromSpawnPoint(IMovable movable)
	{
		insertObjectSpawnPoint.spawn = movable;
		insertObjectSpawnPoint.UnregisterMovable();
	}

	/// <summary>
	/// Every child collider of the object is paired with every launcher collider, for example 3 × 4
	/// = 12 ignore pairs, so the shot passes through the launcher's own body.
	/// </summary>
	private void IgnoreCollisionsWithMovable(IMovable movable)
	{
		Collider[] colliders = movable.gameObject.GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			for (int j = 0; j < selfColliders.Count; j++)
			{
				Physics.IgnoreCollision(colliders[i], selfColliders[j]);
			}
		}
	}

	/// <summary>
	/// Detaching keeps the world pose, which is then overwritten by the launchSetup pose.
	/// </summary>
	private void SetupMovableBeforeLaunch(IMovable movable)
	{
		movable.gameObject.transform.SetParent(null, worldPositionStays: true);
		movable.gameObject.transform.position = launchSetup.position;
		movable.gameObject.transform.rotation = launchSetup.rotation;
	}

	private void UnregisterMovableFromSave(IMovable movable)
	{
		if (movable is ISaveable item)
		{
			Game.SaveLoadManager.UnregisterFromSave(item);
		}
	}

	/// <summary>
	/// The impulse is launchSetup.forward × a random multiplier × mass, so the speed change does
	/// not depend on mass. A draw of 1.5 on a 2 kg body gives an impulse of 3 and a speed change of
	/// 1.5 along forward. Drag is replaced only when overrideDrag is set.
	/// </summary>
	private void LaunchMovable(IMovable movable)
	{
		if (shouldPlaySound)
		{
			MasterAudio.PlaySound3DAtTransform(shotSound, base.transform, 1f, null, shotSoundDelay);
		}
		Rigidbody moveRigidbody = movable.PhysicsController.MoveRigidbody;
		moveRigidbody.drag = (overrideDrag ? overridenDrag : moveRigidbody.drag);
		float forcePerMass = UnityEngine.Random.Range(launchForcePerMassMultiplierRange.x, launchForcePerMassMultiplierRange.y);
		Vector3 force = launchSetup.forward * forcePerMass * moveRigidbody.mass;
		moveRigidbody.AddForce(force, ForceMode.Impulse);
		OnLaunch?.Invoke();
	}
}
