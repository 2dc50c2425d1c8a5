/*
 * A clickable product source that spawns product parts into whatever the player currently holds,
 * or into the player's own spawn point. A left click first checks CanSpawnProduct, then picks a
 * destination with WhereToCreate. It builds a throwaway probe part from the asset loaded by
 * LoadAsset, uses the probe only to test that destination, then asks ProductsManager to create the
 * product and destroys the probe. OnCreate, optionally wrapped in a container, runs
 * CreateCoroutine, which instantiates partToSpawnCount parts and moves them one at a time. Each
 * move holds ActionsManager's pick lock until it ends, and the Product object destroys itself
 * afterwards.
 */
using UnityEngine;
using System.Collections;
using System;
using DarkTonic.MasterAudio;
using LanleTix;
using CS.GUI;
using WI;

public class Product : Clickable, IInstantiable<Product>, SoundGenerator, ICost {
	public enum SoundTypeOnSpawn {
		None,
		DishDecoration
	}

	[HideInInspector]
	public ProductGroup group { get; set; }

	public int containerId = -1;
	public int partToSpawnCount = 1;

	[SerializeField][EnumFlagAttribute]
	protected GameState ignorePay = GameState.Baking;
	public SoundTypeOnSpawn currentSound;

	[Header("Product")]
	public ProductState state;

	protected virtual bool Pay {
		get { return !ignorePay.HasFlag(GameManager.Me.GameState); }
	}

	protected bool template=true;
	public float ProductHeight { get { return produtHeight; } }
	/// <summary>
	/// Set in Awake to the height of meshToSpawn's bounds, or -1 without a mesh; WhereToCreate
	/// compares it against the fork's maxSpawnYBounds.
	/// </summary>
	protected float produtHeight=1;

	public bool Template 
	{
		get 
		{
			return template;
		}

		set 
		{
			template=value;
		}
	}

	/// <summary>
	/// Looked up lazily by group id in CanBeSpearOnSkewer and cleared in OnDestroy.
	/// </summary>
	private Product productTemplate;

	[SerializeField]
	private Mesh meshToSpawn;
	[SerializeField, Tooltip("Leave null if u want to spawn object at object pivot position. Set transform if u want to spawn product in custom position")]
	protected Transform CustomSpawnPoint;

	public Action OnSpawn;
	public event Action<ProductPart> ProductPartSpawned;
	public event Action<ProductPart> ProductPartCreated;
	public static event Action<Product> OnBuy;

	protected System.Collections.Generic.List<Rigidbody> Bones;

	/// <summary>
	/// Asset prefab cached by LoadAsset; every later spawn by this instance reuses it.
	/// </summary>
	protected GameObject pTemplate;
	public virtual int ID { get { return group.id; } }
	public float Cost { get { return group.Cost; } }

	/// <summary>
	/// Gets or sets a value indicating whether
	/// or not to apply this product's rotation to instantiated parts upon
	/// creation.
	/// </summary>
	/// <value><c>true</c> if use self rotation for parts; otherwise, <c>false</c>.</value>
	public bool UseSelfRotationForParts { get; set; }

	#region Clickable methods

	/// <summary>
	/// Clones the whole game object and takes the first Product found in its children; the clone is
	/// marked non-template and shares this group reference.
	/// </summary>
	public virtual Product GetInstance ()
	{
		Product tmpProduct = GameObject.Instantiate (gameObject).GetComponentInChildren<Product>();
		tmpProduct.template = false;
		tmpProduct.group = group;

		return tmpProduct;
	}

	public virtual float GetMass() {
		// -1 signals that no group is assigned; otherwise the group quantity is divided by 1000.
		if (group==null) return -1;
		return group.stats.quantity / 1000;
	}

	public virtual void OnCreate (SpawnPoint whereToCreate)
	{
		if (whereToCreate!=null) {
			// A product with a containerId spawned somewhere that isn't a container gets a new
			// container at that point and spawns into it; if creation returns null, the original
			// point is kept.
			if (containerId!=-1 && !(whereToCreate.Owner is Container)) {
				Container cont = Game.KitchenServices.ObjectsFactory.CreateContainer(containerId, whereToCreate, false, false, false);
				if (cont!=null) whereToCreate = cont.MainSpawnPoint;
			}
			// Runs on the shared coroutine host rather than on this component, so it keeps going
			// while CreateCoroutine destroys this object at its end.
			Game.Coroutines.StartCoroutine(CreateCoroutine(whereToCreate));
		}
	}

		
	protected virtual bool LoadAsset(AssetBundleType assetBundleType = AssetBundleType.PARTS)
	{
		try
		{
			// The asset is keyed by group id and loaded only once; a load that throws is logged
			// and reported as false, while a null result still returns true, so callers test
			// pTemplate themselves.
			if (pTemplate == null)
			{
				pTemplate = Game.AssetBundles.LoadAsset<GameObject>(assetBundleType, group.id.ToString());
			}
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
			return false;
		}
	}

	#endregion

	/// <summary>
	/// Creates and returns a new IMovable that will be operated on by this product.
	/// </summary>
	/// <returns></returns>
	public virtual IMovable InstantiateTemplate()
	{
		LoadAsset();
		
		// Only single-part products yield a probe; any other partToSpawnCount returns null, and
		// OnLeftClick then creates nothing.
		if(pTemplate != null && partToSpawnCount == 1)
		{
			var part = GameObject.Instantiate(pTemplate).GetComponent<ProductPart>();
			part.stats = group.stats.CloneToPartStats(this, group.stats.quantity);

			return part;
		}
		
		return null;
	}

	protected virtual IEnumerator CreateCoroutine(SpawnPoint whereToSpawn)
	{
		LoadAsset();

		if (pTemplate != null) 
		{
			for (int i = 0; i < partToSpawnCount; i++)
			{
				ProductPart newProductPart = GameObject.Instantiate(pTemplate).GetComponent<ProductPart>();
				// Registered with MovableBackup before its pose is set.
				MovableBackup.AddBackup(newProductPart.gameObject);

				newProductPart.transform.position = transform.position;
				newProductPart.transform.rotation = UseSelfRotationForParts 
					? this.transform.rotation 
					: Player.Me.LookRotation;
				// The template's world scale becomes the new part's local scale; the part has no
				// parent right after Instantiate.
				newProductPart.transform.localScale = pTemplate.transform.lossyScale;
				// Only unlocked products are activated explicitly; locked ones keep the asset's
				// active state.
				bool active = ProductsManager.Me.IsProductUnlocked(group.id);
				if(active)
				{
					newProductPart.gameObject.SetActive(true);
				}
				newProductPart.stats = group.stats.CloneToPartStats(this, group.stats.quantity);

				IMovable moveObj;
				if (SpawnPoint.CheckDestination(newProductPart, whereToSpawn))
				{
					SpawningContainer sc = whereToSpawn.Owner as SpawningContainer;
					// When the destination belongs to a SpawningContainer whose UniqueId equals
					// containerId, the part is handed to that container, the container takes the
					// part's pose, and the container is what moves.
					if(!sc.IsNull() && containerId == sc.UniqueId)
					{
						sc.SetSpawnedProductPart(newProductPart, true);
						sc.transform.position = newProductPart.transform.position;
						sc.transform.rotation = newProductPart.transform.rotation;
						
						moveObj = sc;
					}
					else
					{
						moveObj = newProductPart;	
					}

					// The lock is set before Move and cleared only in the WaitForMoveEnd callback,
					// so clicks are refused and each part finishes moving before the next is
					// created.
					ActionsManager.Me.PickIsLocked = true;
					ActionsManager.Me.Move(moveObj, whereToSpawn);
					
					ProductPartCreated?.Invoke(newProductPart);
					
					yield return Game.Coroutines.StartCoroutine(ActionsManager.Me.WaitForMoveEnd(moveObj, () =>
					{
						ActionsManager.Me.PickIsLocked = false;
					}));
				}
				else
				{
					// On a failed destination check, the objects listed in NullParentWhenInHand
					// are destroyed in reverse order.
					for (int j = newProductPart.NullParentWhenInHand.Count - 1; j >= 0; j--)
					{
						GameObject.Destroy(newProductPart.NullParentWhenInHand[j].gameObject);
					}
				}

				// Raised for every part, including parts whose destination check failed.
				if (ProductPartSpawned != null)
					ProductPartSpawned(newProductPart);
			}
		}

		// Handlers are dropped and the object destroyed even when no asset was loaded.
		ProductPartSpawned = null;
		GameObject.Destroy(gameObject);
	}

	#region ClickableOverride

	public override void Awake()
	{
		base.Awake();

		if(this.meshToSpawn != null)
		{
			this.produtHeight = this.meshToSpawn.bounds.size.y;
		}
		else
		{
			this.produtHeight = -1;
		}
	}

	/// <summary>
	/// The probe only tests the destination; the real product comes from ProductsManager in
	/// TryCreateProduct, and the probe's root object is destroyed afterwards.
	/// </summary>
	public override void OnLeftClick()
	{
		if (CanSpawnProduct()) {
			SpawnPoint whereToCreate = WhereToCreate();

			if (whereToCreate != null)
			{
				IMovable movable = InstantiateTemplate();
				if(movable != null)
				{
					TryCreateProduct(movable, whereToCreate);
					if (movable is Component probe)
						GameObject.Destroy(probe.transform.root.gameObject);
				}
			}
		}
	}

	public virtual bool CanSpawnProduct()
	{
		// Nothing may be locked or moving. Products with a containerId need an empty hand or a
		// held Skewer. Cost must not exceed cash, so a cost of 5 against 4 cash returns false.
		return !ActionsManager.Me.PickIsLocked && !ActionsManager.Me.SomethingIsMoving 
			&& (containerId==-1 || Player.Me.ActiveMovable==null || Player.Me.ActiveMovable is Skewer) 
			&& Cost <= PlayerStats.Me.Cash;
	}

	/// <summary>
	/// Holding something picks a point by tool: an empty fork when produtHeight is under its limit,
	/// a spatula without products, a skewer that accepts this product, or any other tool's main
	/// point. An active container then overrides the result. Null means the held tool refused. With
	/// empty hands, the player's main spawn point is used.
	/// </summary>
	protected SpawnPoint WhereToCreate ()
	{
		SpawnPoint whereToCreate = null;

		if (Player.Me.ActiveMovable != null) {
			if (Player.Me.ActiveTool != null) {
				if (Player.Me.ActiveTool is Fork) {
					Fork fork = Player.Me.ActiveTool as Fork;
					if (fork != null && !fork.HoldsItem() 
									&& produtHeight < fork.maxSpawnYBounds) 
					{
						whereToCreate = Player.Me.ActiveTool.MainSpawnPoint;
					}
				} 
				else if (Player.Me.ActiveTool is SpatulaController) 
				{
					SpatulaController spatulaController = Player.Me.ActiveTool as SpatulaController;
					if (spatulaController != null && !spatulaController.IsToolWithProducts()) 
					{
						whereToCreate = Player.Me.ActiveTool.MainSpawnPoint;	
					}
				}
				else if(Player.Me.ActiveTool is Skewer skewer)
				{
					bool canBeSpearOnTool = CanBeSpearOnSkewer(skewer);
					if(skewer.AttachSpawnPoint != null && canBeSpearOnTool)
					{
						//We temporary going to move spearSpawnPOint near player product spawn menu, 
						//to prevent spearing on other skewers.
						
						Vector3 oldLocalPosition = skewer.AttachSpawnPoint.transform.localPosition;
						// The attach point is moved onto this product for one frame and restored
						// next frame from the saved local position.
						skewer.AttachSpawnPoint.transform.position = this.transform.position;
						
						whereToCreate = skewer.AttachSpawnPoint;
						
						Game.Coroutines.StartWaitForNextFrame(() =>
						{
							skewer.AttachSpawnPoint.transform.localPosition = oldLocalPosition;
						});
					}
				}
				else
				{
					whereToCreate = Player.Me.ActiveTool.MainSpawnPoint;
				}
			}
			if (Player.Me.ActiveContainer != null)
				whereToCreate = Player.Me.ActiveContainer.MainSpawnPoint;
		}
		else
			whereToCreate = Player.Me.MainSpawnPoint;

		return whereToCreate;
	}

	protected void TryCreateProduct (IMovable movable, SpawnPoint whereToCreate)
	{
		// The product is created at CustomSpawnPoint when one is set, or else at this transform.
		if (SpawnPoint.CheckDestination(movable, whereToCreate))
		{
			Product tmpProduct;
			if (CustomSpawnPoint == null)
                tmpProduct = ProductsManager.Me.CreateProduct(ID, whereToCreate, transform.position, Pay);
			else
                tmpProduct = ProductsManager.Me.CreateProduct(ID, whereToCreate, CustomSpawnPoint.position, Pay);

			if (OnBuy != null)
				OnBuy(tmpProduct);

			if (OnSpawn != null) OnSpawn();

			PlaySound();
		}

		// The probe's NullParentWhenInHand objects are destroyed whether or not the check passed.
		for (int i = movable.NullParentWhenInHand.Count - 1; i >= 0; i--)
		{
			GameObject.Destroy(movable.NullParentWhenInHand[i].gameObject);
		}
	}

	#endregion
	
	#region performance-critical
	
	public virtual bool CanBeSpearOnSkewer(Skewer skewer)
	{
		// InfiniteProduct templates are never speared, and neither are IDs listed in the skewer's
		// BlockedProducts. A GrillSkewer answers through its own type's CanBeAttach.
		if (this.productTemplate == null)
		{
			productTemplate = ProductsManager.Me.GetProductTemplate(this.group.id);
		}
		
		if (productTemplate is InfiniteProduct)
		{
			return false;
		}
		
		if (skewer.BlockedProducts.Contains(this.ID))
		{
			return false;
		}
		
		if (skewer is GrillSkewer grillSkewer)
		{
			return grillSkewer.CanBeAttach(null, this.group.type);	
		}
			
		return skewer.CanBeAttach(null, this.group.type);
	}
	
	public override string ToString()
	{
		if(group != null)
			return Localization.Get(this);
			
		return base.ToString();
	}
	#endregion

	public override void OnHover (bool over, bool beforeClick, bool LookForRange = true)
	{
		// LookForRange is always passed as true, whatever the caller gave.
		base.OnHover (over, beforeClick, true);

		if (over) {
			shouldDisplayOnHover = true;
			Game.Coroutines.StartCoroutine(DisplayOnHover(0));
		} else {
			shouldDisplayOnHover = false;
		}
	}

	protected override void sendInfoToHoverWindow ()
	{
		base.sendInfoToHoverWindow ();

		CS.GUI.GUIKitchen.Me.hoverWindow.Show (this);
	}

	public void PlaySound()
	{
		// Only DishDecoration plays a sound; None stays silent.
		switch (currentSound) {
		case SoundTypeOnSpawn.DishDecoration:
			MasterAudio.PlaySound("LeafPick");
			break;
		}
	}

	protected virtual void OnDestroy ()
	{
		ProductPartSpawned = null;
		productTemplate = null;
	}
}
