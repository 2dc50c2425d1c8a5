/*
 * Stands that hold spawn points, built-in tools and the currently active tool, product, part and
 * container, and that react to hover and click by handing the player's held item to the context
 * strategy controller. Awake registers the stand with the save manager and initializes it once;
 * OnDestroy unregisters it, and SaveYourself packs its state. Spawn point queries walk the
 * serialized list in order and return the first match.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using Object = UnityEngine.Object;

[Serializable]
public class ConditionStateData
{
    public float ConditionLowerThreshold;
    public float ConditionUpperThreshold;
    public Texture Mask2;
    public Texture Mask;
}

public class WorkStand : Stand, ISaveable
{
	[Header("WorkStand")]
	public int id;
	public List<SpawnPoint> spawnPoints;
	public List<Tool> builtInTools;

	[SerializeField]
	private List<ConditionStateData> _conditionsData;

	//Need for single initialization through multiple scenes loading
	bool started = false;

    #region Services implementation

    /// <summary>
    /// The outline shows only while a context is available and the player holds something;
    /// otherwise it is forced off.
    /// </summary>
    public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
    {
        if (ContextStrategyController.Me.IsAvailableContext() && Player.Me.ActiveMovable.IsNotNull())
        {
            ShowOutline(over, beforeClick);
        }
        else
        {
            ShowOutline(false);
        }
    }

    private void ShowOnHover(bool over, bool beforeClick)
    {
        ShowOutline(over, beforeClick);

        if (over)
        {
            shouldDisplayOnHover = true;
            StartCoroutine(DisplayOnHover(0));
        }
        else
        {
            shouldDisplayOnHover = false;
        }
    }

    /// <summary>
    /// The held item's ContextObjectData is the source and this stand's is the target; with nothing
    /// held, the click does nothing.
    /// </summary>
    public override void OnLeftClick()
    {
        ContextObjectData target = gameObject.GetComponent<ContextObjectData>();

        if (Player.Me.ActiveMovable.IsNotNull())
        {
            ContextObjectData skin = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
            ContextStrategyController.Me.Execute(skin, target);
        }
    }

    #endregion

    public bool Disabled => false;
    #region Monobehaviour methods

	public virtual IMovable ActiveMovable { get; set; } = null;
	public virtual Tool ActiveTool { get; set; } = null;

	public virtual Product ActiveProduct { get; set; } = null;
	public virtual ProductPart ActivePart { get; set; } = null;
	public virtual Container ActiveContainer { get; set; } = null;

	/// <summary>
	/// First configured spawn point, or null when the list is empty.
	/// </summary>
	public virtual SpawnPoint MainSpawnPoint
	{
		get
		{
			if (spawnPoints.Count > 0)
			{
				return spawnPoints[0];
			}
			return null;
		}
	}

    public virtual bool SaveInDefaultSave => true;

    public virtual int SavePriority => 701;

    public override void Awake()
	{
		base.Awake();
        Game.SaveLoadManager.RegisterToSave(this);
        Init();
    }

    protected virtual void OnDestroy()
    {
        Game.SaveLoadManager.UnregisterFromSave(this);
    }
    
#endregion

    public virtual void Update()
    {
        TryDisplayHint();
    }

    /// <summary>
    /// Runs every frame from Update; the hint depends on whether the held item is a product part.
    /// </summary>
    protected virtual void TryDisplayHint()
    {
        if (IsHovered && ContextStrategyController.Me.IsAvailableContext() && Player.Me.ActiveMovable.IsNotNull())
        {
            if (Player.Me.ActiveMovable is ProductPart)
            {
                Game.Input.LeftClick.ShowUIHint("tut_put");
            }
            else
            {
                Game.Input.LeftClick.ShowUIHint("tut_interact");
            }
        }
    }

    #region Common

    /// <summary>
    /// Guarded by started so that owners are assigned and built-in tools activated only once per
    /// instance.
    /// </summary>
    public void Init()
	{
		if (!started)
		{
			started = true;

			RegisterBuiltInTools();
		}
	}
	/// <summary>
	/// Null entries in either list are skipped.
	/// </summary>
	private void RegisterBuiltInTools()
	{
		foreach (var spawnPoint in spawnPoints)
		{
			if (spawnPoint.IsNotNull())
			{
				spawnPoint.Owner = this;
			}
		}

		foreach (var tool in builtInTools)
		{
			if (tool.IsNotNull())
			{
				tool.Owner = this;
				tool.Activate(this);
			}
		}
	}
	public SpawnPoint GetSpawnPoint(int id)
	{
		foreach (var sp in spawnPoints)
		{
			if (sp.id == id)
			{
				return sp;
			}
		}
		return null;
	}
	/// <summary>
	/// Own points come first, followed by the points of any container sitting on them, one level
	/// deep; the own list is copied as is, nulls included.
	/// </summary>
	public List<SpawnPoint> GetSpawnPoints()
	{
		List<SpawnPoint> sps = new List<SpawnPoint>();
		sps.AddRange(spawnPoints);
		foreach (var sp in spawnPoints)
		{
			if (sp.IsNotNull() && sp.spawn.IsNotNull() && sp.spawn is Container)
			{
				sps.AddRange(((Container)sp.spawn).spawnPoints);
			}
		}
		return sps;
	}

	/// <summary>
	/// First point in list order with nothing on it, or null when all are taken.
	/// </summary>
	public SpawnPoint GetFreeSpawnPoint()
	{
		foreach (var sp in spawnPoints)
		{
			if (sp.spawn.IsNull())
			{
				return sp;
			}
		}
		return null;
	}

	public SpawnPoint GetNotFreeSpawnPoint()
	{
		foreach (var sp in spawnPoints)
		{
			if (sp.spawn.IsNotNull())
			{
				return sp;
			}
		}
		return null;
	}

	#endregion

	#region Tooling

	public virtual void RegisterTool(Tool tool)
	{
		ActiveTool = tool;
		tool.Activate(this);
	}

	/// <summary>
	/// Deactivates the tool in every case but clears ActiveTool only when it is the one passed.
	/// </summary>
	public virtual void UnregisterTool(Tool tool)
	{
		tool.Deactivate(this);
		if ((tool == ActiveTool))
		{
			ActiveTool = null;
		}
	}
	
	/// <summary>
	/// Expects an active tool to be set.
	/// </summary>
	public virtual void UnregisterTool()
	{
		ActiveTool.Deactivate(this);
		ActiveTool = null;
	}
	#endregion

	#region Containers and products	

	public virtual void RegisterProduct(Product product, bool pay)
	{
		ActiveProduct = product;
	}

	public virtual void RegisterPart(ProductPart part, bool pay)
	{
		ActivePart = part;
	}

	public virtual void UnregisterProduct(Product product)
	{            
		if (product == ActiveProduct)
		{
			ActiveProduct = null;
		}
	}

	public virtual void UnregisterPart(ProductPart part)
	{            
		if (part == ActivePart)
		{
			ActivePart = null;
		}
	}

	public virtual void UnregisterProduct()
	{
		ActiveProduct = null;
	}

	public void RegisterContainer(Container container)
	{
		ActiveContainer = container;
	}

	public void UnregisterContainer(Container container)
	{
		ActiveContainer = null;
	}

    /// <summary>
    /// Editor menu helper that sorts all active work stands by id and logs the first id above the
    /// lowest one that is not taken, ignoring gaps below the lowest; ids 0,1,3 log 2, ids 5,6 log
    /// 7, and no stands log 0.
    /// </summary>
    [ContextMenu("FindFirstFreeWorkStandID")]
    public void FindFirstFreeWorkStandID()
    {
        var tempList = FindObjectsOfType<WorkStand>().ToList();
        tempList = tempList.OrderBy(p => p.id).ToList();
        var firstStand = 0;
        if (tempList.Count > 0)
        {
            firstStand = tempList[0].id + 1;
            // Stops at the first gap; duplicates keep the candidate at one above the repeated id.
            for (int i = 1; i < tempList.Count; i++)
            {
                if (tempList[i].id > firstStand)
                {
                    break;
                }
                firstStand = tempList[i].id + 1;
            }
        }

        Debug.Log($"Free id: {firstStand}");
    }

    #endregion

    /// <summary>
    /// Builds the save pack from this stand's current state.
    /// </summary>
    public virtual ISavePack SaveYourself()
    {
        return new WorkStandSave().Set(this);
    }
}
