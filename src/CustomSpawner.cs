/*
 * A clickable station that creates a dummy or tool item for the player to carry and can take
 * matching items back. A left click first offers the held item to the context-strategy controller.
 * Failing that, an empty hand gets a new item from the kitchen object factory at
 * startPositionSpawnPoint, which is then handed to ActionsManager.Pick; a held item may be put
 * back when counting is off. With counting on, itemCount works as a stock level that falls with
 * each spawn and each shelter trade sale, and the model switcher displays it. Returned items build
 * up a credit so the next spawns are free.
 */
using System;
using CS.GUI;
using Configuration;
using DarkTonic.MasterAudio;
using UnityEngine;
using Object = UnityEngine.Object;

public class CustomSpawner : Clickable
{
	/// <summary>
	/// Chooses both the factory method used to spawn and the asset bundle used for icon and
	/// template lookups.
	/// </summary>
	public enum SpawnerType
	{
		Dummy,
		Tools
	}

	public static Action<Clickable> OnSpawn;

	[Header("Custom Spawner")]
	[SerializeField]
	private SpawnPoint startPositionSpawnPoint;

	[SerializeField]
	private SpawnerType spawnerType;

	[SerializeField]
	private bool willPay;

	[SerializeField]
	private string tutLocalizationKey = "tut_buyprod";

	[SerializeField]
	private bool canPutBack;

	/// <summary>
	/// -1 marks an unconfigured spawner; SpawnAndPick logs an error for it and spawns nothing.
	/// </summary>
	[SerializeField]
	protected int itemID = -1;

	/// <summary>
	/// When true, spawning draws from itemCount and putting items back by click is disabled.
	/// </summary>
	[SerializeField]
	protected bool useCount;

	/// <summary>
	/// Stock level, starting at 0; neither ChangeCount nor OnItemSold clamps it, so it can go
	/// negative.
	/// </summary>
	private int itemCount;

	[Header("Sounds")]
	[SerializeField]
	private string putBackSound;

	[SerializeField]
	private string pickUpSound;

	private SpawnerModelSwitcher modelSwitcher;

	/// <summary>
	/// Put-back items not yet handed out again. Each one makes one later spawn free: after two
	/// put-backs on a paying spawner, the next two spawns pass pay false and the third pays.
	/// </summary>
	private int amountInSpawner;

	public SpawnerType Type => spawnerType;

	public bool WillPay => willPay;

	public int ID => itemID;

	public virtual int ItemCount => itemCount;

	public override void Awake()
	{
		base.Awake();
		modelSwitcher = GetComponent<SpawnerModelSwitcher>();
		// Both registrations tolerate a missing service, so the spawner can exist where the
		// shelter or kitchen service is absent.
		Game.CurrentShelterGameService?.SpawnersContent?.RegisterCustomSpawner(this);
		Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
	}

	protected virtual void Start()
	{
		UpdateModelCount();
	}

	protected void UpdateModelCount()
	{
		// The model reflects stock only for counting spawners.
		if (modelSwitcher != null && useCount)
		{
			modelSwitcher.UpdateView(ItemCount);
		}
	}

	protected void OnEnable()
	{
		// Sale events are used only in the shelter state; removing the handler before adding it
		// keeps repeated enables from subscribing twice.
		if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Shelter))
		{
			Game.CurrentShelterGameService.Trade.ItemSold -= OnItemSold;
			Game.CurrentShelterGameService.Trade.ItemSold += OnItemSold;
		}
	}

	protected void OnDisable()
	{
		if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Shelter))
		{
			Game.CurrentShelterGameService.Trade.ItemSold -= OnItemSold;
		}
	}

	protected void OnDestroy()
	{
		Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
	}

	private void Update()
	{
		if (IsHovered && Player.Me.ActiveMovable == null)
		{
			Game.Input.LeftClick.ShowUIHint(tutLocalizationKey);
		}
	}

	/// <summary>
	/// Order matters: a context action for the held item takes priority over putting back, and a
	/// non-empty hand never spawns.
	/// </summary>
	public override void OnLeftClick()
	{
		if (TryExecuteContext())
		{
			return;
		}
		if (Player.Me.ActiveMovable != null)
		{
			if (!useCount)
			{
				HandlePuttingItemBack();
			}
		}
		else if (CanSpawnItem())
		{
			base.OnLeftClick();
			SpawnAndPick();
		}
	}

	/// <summary>
	/// Reads ContextObjectData from the held object and from this spawner and lets the controller
	/// decide whether the pair has an action; returns true only when one ran, so OnLeftClick stops
	/// there.
	/// </summary>
	private bool TryExecuteContext()
	{
		IMovable activeMovable = Player.Me.ActiveMovable;
		if (activeMovable == null)
		{
			return false;
		}
		ContextObjectData heldData = activeMovable.gameObject.GetComponent<ContextObjectData>();
		ContextObjectData spawnerData = this.GetComponent<ContextObjectData>();
		if (LanleTix.Singleton<ContextStrategyController>.Me.IsAvailableContext(heldData, spawnerData))
		{
			LanleTix.Singleton<ContextStrategyController>.Me.Execute(heldData, spawnerData);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Empty skewers are accepted whatever itemID is; any other movable needs an AssetId equal to
	/// itemID. In both cases canPutBack must be set.
	/// </summary>
	public virtual bool CanPutBack(IMovable movable)
	{
		if (movable == null)
		{
			return false;
		}
		if (movable is Skewer skewer)
		{
			return canPutBack && (skewer.AttachedProducts == null || skewer.AttachedProducts.Count == 0);
		}
		return canPutBack && movable.AssetId == itemID;
	}

	/// <summary>
	/// Besides CanPutBack, the held object's concrete type must match spawnerType and its id must
	/// equal ID, otherwise nothing happens. The item is dropped onto the start spawn point, and
	/// only when that drop completes is it removed and the credit raised.
	/// </summary>
	protected virtual void HandlePuttingItemBack()
	{
		IMovable crIMovable = Player.Me.ActiveMovable;
		if (crIMovable == null || !CanPutBack(crIMovable))
		{
			return;
		}
		switch (spawnerType)
		{
		case SpawnerType.Dummy:
		{
			if (!(Player.Me.ActiveMovable is DummyMovable dummyMovable) || dummyMovable.id != ID)
			{
				break;
			}
			SpawnPoint crSpawnPoint2 = startPositionSpawnPoint;
			LanleTix.Singleton<ActionsManager>.Me.Drop(crSpawnPoint2, delegate
			{
				PlayPutBackSound();
				LanleTix.Singleton<ActionsManager>.Me.Remove(crIMovable);
				amountInSpawner++;
			});
			break;
		}
		case SpawnerType.Tools:
		{
			if (!(Player.Me.ActiveMovable is MovableTool movableTool) || movableTool.id != ID)
			{
				break;
			}
			SpawnPoint crSpawnPoint = startPositionSpawnPoint;
			LanleTix.Singleton<ActionsManager>.Me.Drop(crSpawnPoint, delegate
			{
				PlayPutBackSound();
				LanleTix.Singleton<ActionsManager>.Me.Remove(crIMovable);
				amountInSpawner++;
			});
			break;
		}
		}
	}

	private void PlayPutBackSound()
	{
		if (!string.IsNullOrEmpty(putBackSound))
		{
			MasterAudio.PlaySound3DAtTransform(putBackSound, this.transform);
		}
	}

	/// <summary>
	/// Outside sandbox an empty counted spawner does nothing; in sandbox the count still drops, so
	/// itemCount 0 becomes -1 and the item spawns anyway.
	/// </summary>
	private void SpawnAndPick()
	{
		if (itemID == -1)
		{
			Debug.LogError("Spawner " + this.gameObject.name + " is not setup");
			return;
		}
		if (useCount)
		{
			if (!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox) && itemCount <= 0)
			{
				return;
			}
			ChangeCount(-1);
		}
		SpawnandPickItem();
	}

	private void SpawnandPickItem()
	{
		// Put-back credit overrides willPay for this spawn.
		bool pay = willPay;
		if (amountInSpawner > 0)
		{
			pay = false;
			amountInSpawner--;
		}
		MasterAudio.PlaySound3DAtTransform(pickUpSound, this.transform);
		switch (spawnerType)
		{
		case SpawnerType.Dummy:
			SpawnAndPickDummy(pay);
			break;
		case SpawnerType.Tools:
			SpawnAndPickTool(pay);
			break;
		}
	}

	private void SpawnAndPickTool(bool pay)
	{
		LanleTix.Singleton<ActionsManager>.Me.Pick(SpawnTool(pay));
	}

	/// <summary>
	/// Public helpers that create the item without picking it up; payment defaults to off.
	/// </summary>
	public MovableTool SpawnTool(bool pay = false)
	{
		return Game.KitchenServices.ObjectsFactory.CreateTool(itemID, startPositionSpawnPoint, false, pay) as MovableTool;
	}

	private void SpawnAndPickDummy(bool pay)
	{
		LanleTix.Singleton<ActionsManager>.Me.Pick(SpawnDummy(pay));
	}

	public DummyMovable SpawnDummy(bool pay = false)
	{
		return Game.KitchenServices.ObjectsFactory.CreateDummy(itemID, startPositionSpawnPoint, false, pay);
	}

	/// <summary>
	/// The range flag is ignored; hovering always uses the base behaviour plus the delayed hover
	/// display.
	/// </summary>
	public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
	{
		ShowOnHover(over, beforeClick);
	}

	protected void ShowOnHover(bool over, bool beforeClick)
	{
		base.OnHover(over, beforeClick);
		if (over)
		{
			shouldDisplayOnHover = true;
			StartCoroutine(DisplayOnHover());
		}
		else
		{
			shouldDisplayOnHover = false;
		}
	}

	/// <summary>
	/// No hover window is shown while this spawner is attached to a movable in hand.
	/// </summary>
	protected override void sendInfoToHoverWindow()
	{
		if (!IsAttachedToMovableInHand)
		{
			base.sendInfoToHoverWindow();
			GUIKitchen.Me.hoverWindow.Show(this);
		}
	}

	public string GetLocalizationString()
	{
		// For itemID 12, a tools spawner gives "tool_12" and a dummy spawner gives "dummy_12".
		return ((spawnerType == SpawnerType.Tools) ? "tool" : "dummy") + "_" + itemID;
	}

	public void ChangeCount(int desiredChange)
	{
		itemCount += desiredChange;
		modelSwitcher?.UpdateView(itemCount);
	}

	/// <summary>
	/// Loads the prefab named by ID from the bundle that matches Type and reads its icon; returns
	/// null for any other type.
	/// </summary>
	public Sprite GetItemIconTemplate()
	{
		if (Type == SpawnerType.Tools)
		{
			return Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.TOOLS, ID.ToString()).GetComponent<MovableTool>().icon;
		}
		if (Type == SpawnerType.Dummy)
		{
			return Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.DUMMY, ID.ToString()).GetComponent<DummyMovable>().Icon;
		}
		return null;
	}

	public Clickable GetItemTemplate()
	{
		if (Type == SpawnerType.Tools)
		{
			return Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.TOOLS, ID.ToString()).GetComponent<MovableTool>();
		}
		if (Type == SpawnerType.Dummy)
		{
			return Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.DUMMY, ID.ToString()).GetComponent<DummyMovable>();
		}
		return null;
	}

	/// <summary>
	/// Uses the same stock rule as SpawnAndPick: sandbox ignores stock, and otherwise a counted
	/// spawner needs itemCount above zero.
	/// </summary>
	public virtual bool CanSpawnItem()
	{
		if (Player.Me.ActiveMovable != null)
		{
			return false;
		}
		if (useCount)
		{
			if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox))
			{
				return true;
			}
			if (itemCount <= 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A sale of this item lowers stock by the sold quantity; for example, itemCount 5 with a sale
	/// of 3 leaves 2 and refreshes the model.
	/// </summary>
	private void OnItemSold(PricesConfigurationData.PriceData priceData, int quantity)
	{
		if (priceData.Id == itemID)
		{
			itemCount -= quantity;
			UpdateModelCount();
		}
	}
}
