/*
 * Product spawner with a finite stock, kept per ID in the shelter's LimitedProductManager. Start
 * registers it with the manager and subscribes to OnBuy, so each spawned part with the same ID
 * lowers the stock by one. Spawning costs nothing because Pay is false. Sandbox mode reports 999
 * and never decrements. UpdateModel drives SpawnerModelSwitcher from the stock, or from 0 while
 * the product is locked.
 */
using UnityEngine;
using LanleTix;

[RequireComponent(typeof(SpawnerModelSwitcher))]
public class LimitedProduct : Product
{
    [Header(nameof(LimitedProduct))][SerializeField] protected bool blockTakeToContainers;
    [SerializeField] private bool canBeSpearOnSkewer;
    
    private SpawnerModelSwitcher spawnerModelSwitcher;
    
    protected override bool Pay => false;

    public virtual int Count
    {
        get
        {
            if (GameManager.Me.IsSandboxMode)
                return 999;
            
            Game.CurrentShelterGameService.LimitedProductManager.TryGetProductCount(ID, out var count);

            return count;
        }
    }
    
    public int Radiation => Shelter.RadiationCalculator.GetProductRadioactivity(ID);

    private bool IsProductUnlocked => ProductsManager.Me.IsProductUnlocked(ID);
    
    public override void Awake()
    {
        base.Awake();
        spawnerModelSwitcher = GetComponent<SpawnerModelSwitcher>();
    }
    
    protected virtual void Start()
    {
        OnBuy += OnProductPartSpawned;
        Game.CurrentShelterGameService.LimitedProductManager.Register(this);
        UpdateModel();
    }
    
    protected override void OnDestroy()
    {
        OnBuy -= OnProductPartSpawned;
        base.OnDestroy();
    }
    
    protected virtual void OnProductPartSpawned(Product productPart)
    {
        if (productPart.ID != ID) return;
        
        if (!GameManager.Me.IsSandboxMode)
            Game.CurrentShelterGameService.LimitedProductManager.Add(ID, -1);
    }

    /// <summary>
    /// Both the Inspector flag and the base rule must allow spearing.
    /// </summary>
    public override bool CanBeSpearOnSkewer(Skewer skewer)
    {
        return canBeSpearOnSkewer && base.CanBeSpearOnSkewer(skewer);
    }

    public override bool CanSpawnProduct()
    {
        if (!ActionsManager.Me.PickIsLocked && !ActionsManager.Me.SomethingIsMoving)
        {
            // Besides the lock and movement checks, either containerId is -1 or the player holds
            // nothing, and at least one item must remain.
            if (containerId == -1 || Player.Me.ActiveMovable == null)
            {
                return Count > 0;
            }
        }

        return false;
    }

    public override void OnLeftClick()
    {
        if (!Player.Me.ActiveContainer.IsNull() && blockTakeToContainers)
        {
            return;
        }
        
        // With a skewer in hand, the part prefab named by group.id is loaded to check
        // BlockSpearOnSkewer; a missing prefab or component lets the click through.
        if (Player.Me.ActiveMovable is Skewer)
        {
            var req = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, group.id.ToString());

            if (req != null)
            {
                var productPart = req.GetComponent<ProductPart>();
                if (productPart != null && productPart.BlockSpearOnSkewer)
                {
                    return;
                }
            }
        }
        
        base.OnLeftClick();
    }

    public void UpdateModel()
    {
        // A locked product shows the empty model whatever its stock.
        switch (this.IsProductUnlocked)
        {
            case true:
                this.spawnerModelSwitcher?.UpdateView(this.Count);
                break;
            case false:
                this.spawnerModelSwitcher?.UpdateView(0);
                break;
        }
    }
}
