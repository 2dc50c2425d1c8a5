/*
 * Sells and spawns one kind of dummy movable when the player clicks it. OnLeftClick checks that
 * the hand is empty and that the presentation object is not hidden, charges the configured price,
 * and then spawns. The object is created on a temporary spawn point, picked into the player's hand
 * once it registers there, and then the spawn point is destroyed. The optional presentation object
 * is hidden while a dummy with the same id exists. On disable, every such dummy can be removed.
 */
using CS.GUI;
using UnityEngine;
using WI;

public class DummyMovableSpawner : Clickable
{
	[Header("[ Settings ]")]
	[SerializeField]
	private int dummyMovableToSpawnID;

	[SerializeField]
	private bool removeAllExistingObjectsOnDisable;

	[SerializeField]
	private bool disablePresentationObjectIfDummyMovableExist;

	[Header("[ References ]")]
	[SerializeField]
	private Transform spawnSetupTransform;

	[SerializeField]
	private GameObject presentationObject;

	[SerializeField]
	private DummySpawnPoint beginSpawnPointTemplate;

	[SerializeField]
	private Collider customClickColliderToUse;

	public int DummyMovableToSpawnID => dummyMovableToSpawnID;

	private bool RemoveAllExistingObjectsOnDisable => removeAllExistingObjectsOnDisable;

	private bool DisablePresentationObjectIfDummyMovableExist => disablePresentationObjectIfDummyMovableExist;

	private Transform SpawnSetupTransform => spawnSetupTransform;

	private GameObject PresentationObject => presentationObject;

	private DummySpawnPoint BeginSpawnPointTemplate => beginSpawnPointTemplate;

	private Collider CustomClickColliderToUse => customClickColliderToUse;

	public override void OnLeftClick()
	{
		// Clicks are ignored while something is held. They are also ignored while the presentation
		// object is assigned but inactive, which is the state CreateDummyMovableObject leaves it
		// in when the hide option is on.
		if (Player.Me.HandSpawnPoint.spawn != null || (PresentationObject != null && !PresentationObject.activeSelf))
		{
			return;
		}
		float price = Game.Configurations.Common.Prices.GetPrice(DummyMovableToSpawnID, AssetBundleType.DUMMY);
		// This reads as cash >= price, so an exact balance is enough. Cash is deducted before the
		// object is created.
		if (!(PlayerStats.Me.Cash < price))
		{
			PlayerStats.Me.ChangeCash(0f - price, CashTypeExtensions.AssetBundleTypeToCashType(AssetBundleType.DUMMY));
			CreateDummyMovableObject();
		}
	}

	public override void Awake()
	{
		base.Awake();
		if (CustomClickColliderToUse != null)
		{
			// Replaces the inherited click collider only after base.Awake has run, so the custom
			// collider is the one kept.
			collider = CustomClickColliderToUse;
		}
	}

	private void Update()
	{
		if (IsHovered && Player.Me.ActiveMovable == null)
		{
			// The return value is discarded. The call happens only while hovered with nothing
			// active in hand.
			Game.Input.LeftClick.GetButtonDown(true, "tut_pickup");
		}
	}

	protected virtual void OnEnable()
	{
		if (PresentationObject != null && DisablePresentationObjectIfDummyMovableExist)
		{
			int count = GetExistingDummyMovables().Count;
			// The object is shown only when the count is 0, so any existing dummy with this id
			// keeps it hidden.
			PresentationObject.SetActive(count < 1);
		}
	}

	protected virtual void OnDisable()
	{
		if (!RemoveAllExistingObjectsOnDisable)
		{
			return;
		}
		foreach (DummyMovable existingDummyMovable in GetExistingDummyMovables())
		{
			// Unity's overloaded == treats destroyed objects as null, so entries already destroyed
			// are skipped.
			if (!(existingDummyMovable == null) && !(existingDummyMovable.gameObject == null))
			{
				Object.DestroyImmediate(existingDummyMovable.gameObject);
			}
		}
	}

	private void CreateDummyMovableObject()
	{
		DummySpawnPoint beginSpawnPoint = CreateBeginSpawnPoint();
		// The handler is attached before CreateDummy is called, so a registration raised during
		// that call is still handled. The handler picks the new movable into the hand and then
		// destroys the temporary spawn point.
		beginSpawnPoint.MovableRegistered += delegate(IMovable movable)
		{
			ProcessMovableAfterRegisteredInSpawnPoint(movable);
			Object.DestroyImmediate(beginSpawnPoint.gameObject);
		};
		Game.KitchenServices.ObjectsFactory.CreateDummy(DummyMovableToSpawnID, beginSpawnPoint, false, false);
		if ((bool)PresentationObject && DisablePresentationObjectIfDummyMovableExist)
		{
			PresentationObject.SetActive(value: false);
		}
	}

	private DummySpawnPoint CreateBeginSpawnPoint()
	{
		// The spawn point is parented to this spawner and placed at the setup transform's position
		// and rotation.
		return Object.Instantiate(BeginSpawnPointTemplate, SpawnSetupTransform.position, SpawnSetupTransform.rotation, base.transform);
	}

	private void ProcessMovableAfterRegisteredInSpawnPoint(IMovable movable)
	{
		LanleTix.Singleton<ActionsManager>.Me.Pick(movable, null, null, true, false);
	}

	private System.Collections.Generic.List<DummyMovable> GetExistingDummyMovables()
	{
		System.Collections.Generic.List<DummyMovable> list = new System.Collections.Generic.List<DummyMovable>();
		// With no kitchen services or object container, the list is empty, which OnEnable counts
		// as zero.
		if (Game.KitchenServices?.ObjectContainer == null)
		{
			return list;
		}
		System.Collections.Generic.List<DummyMovable> objects = Game.KitchenServices.ObjectContainer.GetObjects<DummyMovable>(true);
		foreach (DummyMovable item in objects)
		{
			if (item.id == DummyMovableToSpawnID)
			{
				list.Add(item);
			}
		}
		return list;
	}

	protected override void sendInfoToHoverWindow()
	{
		GUIKitchen.Me.hoverWindow.Show(this);
	}

	public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
	{
		// Only over and beforeClick are forwarded, so the base method's own default applies to the
		// range flag.
		base.OnHover(over, beforeClick);
		if (over)
		{
			shouldDisplayOnHover = true;
			// Hovering starts DisplayOnHover with a zero delay. Leaving clears the flag that the
			// display depends on.
			StartCoroutine(DisplayOnHover(0f));
		}
		else
		{
			shouldDisplayOnHover = false;
		}
	}
}
