/*
 * A base class for clickable kitchen utensils. It registers itself with the kitchen tool registry
 * on Awake and takes its price from the configuration by id. Subclasses override the empty
 * Activate, Deactivate, CanInteractWith and OnCreate hooks. The first entry in spawnPoints serves
 * as the main spawn point.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tool : Clickable, IInstantiable<Tool>, IOwnerable, ICost
{
    public UtensilCategory category = UtensilCategory.Other;
    [Header("Tool")] 
    public List<SpawnPoint> spawnPoints;
    [SerializeField] private string customPutDownSound;
    public string CustomPutDownSound => customPutDownSound;
    public int id;
    public virtual bool IsBusy { get; protected set; }

    /// <summary>
    /// Null when the list is empty.
    /// </summary>
    public virtual SpawnPoint MainSpawnPoint => spawnPoints.Count > 0 ? spawnPoints[0] : null;

    public Stand Owner { get; set; }

    /// <summary>
    /// Looked up from the price table on every read, keyed by id under the TOOLS bundle type.
    /// </summary>
    public float Cost => Game.Configurations.Common.Prices.GetPrice(id, AssetBundleType.TOOLS);

    public override void Awake()
    {
        base.Awake();
        Game.KitchenServices.Tools.RegisterNonZeroTool(this);
    }
    
    public virtual void Activate(WorkStand activator)
    {
    }

    public virtual void Deactivate(WorkStand deactivator)
    {
    }

    public virtual bool CanInteractWith(Container c)
    {
        return false;
    }

    public Tool GetInstance()
    {
        // Clones the whole GameObject and returns the Tool component of the copy.
        return Instantiate(gameObject).GetComponent<Tool>();
    }

    public virtual void OnCreate(SpawnPoint where)
    {
    }
}
