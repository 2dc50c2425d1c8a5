/*
 * Runs a cutting machine that takes in product parts, virtual sphere products and container
 * contents, stores them as weighed batches, and after a timed run moves them into an attached
 * bemar. Products enter through the product spawn point, trigger contacts or sphere hits; all of
 * these go through the CanAddProduct checks, which allow only one product ID at a time up to a
 * weight limit. Cut checks CanCut and starts CuttingRoutine, which counts down, then pours each
 * batch into the bemar, clamped to what it can take. Running state, batches and weights are kept
 * in a save pack and restored after load, which restarts an unfinished run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Configuration;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Sushi;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza
{
	public class CutterMachine : Clickable, IVirtualSphereHitHandler
	{
		public delegate void CutBeganDelegate(int productID);

		public delegate void ProductSetDelegate(CutterMachine cuttermachine, int productID);

		public delegate void BemarAttachedDelegate(BemarBase bemarBase);

		[Header("[ Base Settings ]")]
		[SerializeField]
		private float cuttingSecondsTime = 5f;

		[SerializeField]
		private float maximumGramsWeightMultiplier = 3f;

		[SerializeField]
		private string localizationId;

		[Header("[ References ]")]
		[SerializeField]
		private List<Collider> virtualSphereHitValidColliders;

		[SerializeField]
		private CutterMachineProductSpawnPoint cutterMachineProductSpawnPoint;

		[SerializeField]
		private LayerMask onTriggerEnterIgnoreLayers;

		[SerializeField]
		private BemarInsidesType productCuttingMode;

		[SerializeField]
		private SpawnPoint bemarSpawnPoint;

		[SerializeField]
		private Text timeText;

		[SerializeField]
		private MeshRenderer buttonRenderer;

		[SerializeField]
		private PushButton emptyContentButton;

		[SerializeField]
		private PushButton startActionButton;

		[SerializeField]
		private Sprite icon;

		/// <summary>
		/// Scene objects of parts taken in; they are destroyed when the lid closes or the content
		/// is emptied, while their grams stay in ProductsInsideMachine.
		/// </summary>
		private List<ProductPart> productPartsInsideCutter = new List<ProductPart>();

		[SerializeField]
		private string cuttingSound = "cutter_sound";

		/// <summary>
		/// int.MinValue marks an empty machine; IsEmpty, IsFull and CanAddProduct all test for it.
		/// </summary>
		public int CurrentProductID { get; private set; } = int.MinValue;

		private List<ProductData> ProductsInsideMachine { get; set; } = new List<ProductData>();

		public BemarInsidesType ProductCuttingMode => productCuttingMode;

		/// <summary>
		/// Null unless the object registered on the bemar spawn point is a BemarBase.
		/// </summary>
		public BemarBase bemarAttached => bemarSpawnPoint.spawn as BemarBase;

		public bool IsRunning { get; private set; }

		public bool IsFull
		{
			// An empty machine is never full; otherwise full means the summed batch weight has
			// reached the limit set by the first product.
			get
			{
				if (CurrentProductID != int.MinValue)
				{
					return CurrentProductGramsWeight >= MaximumGramsWeight;
				}
				return false;
			}
		}

		public bool IsEmpty => CurrentProductID == int.MinValue;

		public float MaximumGramsWeight { get; private set; }

		public float CurrentProductGramsWeight { get; private set; }

		public Sprite Icon => icon;

		public string LocalizationId => localizationId;

		private float ActionRemainingTime { get; set; }

		public event ProductSetDelegate ProductSet;

		public event ProductSetDelegate ProductAdded;

		public event CutBeganDelegate CutBegan;

		public event BemarAttachedDelegate BemarAttached;

		public event Action BemarDetached;

		public event Action<int, float, BemarInsidesType> ProductCut;

		public override void OnLeftClick()
		{
			// Acts only when the held object maps to one of the two spawn points; the click is
			// then passed on to that point.
			if (Player.Me.ActiveMovable != null && CanInteractWith(Player.Me.ActiveMovable, out var interactionSpawnpoint))
			{
				interactionSpawnpoint.OnLeftClick();
			}
		}

		public bool CanInteractWith(IMovable movable, out SpawnPoint interactionSpawnpoint)
		{
			interactionSpawnpoint = null;
			// A bemar goes to the bemar spawn point; product parts, infinite products and
			// containers go to the product spawn point; anything else gets null and false.
			if (movable != null)
			{
				if (movable is BemarBase)
				{
					interactionSpawnpoint = bemarSpawnPoint;
				}
				else if (movable is ProductPart || movable is InfiniteProduct || movable is Container)
				{
					interactionSpawnpoint = cutterMachineProductSpawnPoint;
				}
			}
			return interactionSpawnpoint != null;
		}

		public override void Awake()
		{
			base.Awake();
			// Registers with the kitchen object container, which AfterLoad searches to find the
			// machine to restore; OnDestroy unregisters it.
			Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
			if (bemarSpawnPoint != null)
			{
				bemarSpawnPoint.MovableRegistered += HandleOnMovableRegistered;
				bemarSpawnPoint.MovableUnregistered += HandleOnMovableUnregistered;
			}
			if (cutterMachineProductSpawnPoint != null)
			{
				cutterMachineProductSpawnPoint.Closed += HandleOnClosed;
			}
			if (startActionButton != null)
			{
				// The start button asks CanCutStartButton before each click, which also picks the
				// cursor to show.
				startActionButton.CanClick = CanCutStartButton;
			}
		}

		private void Update()
		{
			// Checked every frame, so the click hint follows whichever of the two buttons is
			// hovered.
			if (Game.KitchenServices.KitchenInput.CurrentHovered == emptyContentButton)
			{
				Game.Input.LeftClick.ShowUIHint("DLC_PIZZA_CUTTER_MACHINE_EMPTY");
			}
			else if (Game.KitchenServices.KitchenInput.CurrentHovered == startActionButton)
			{
				Game.Input.LeftClick.ShowUIHint("DLC_PIZZA_CUTTER_MACHINE_START");
			}
		}

		protected virtual void OnDestroy()
		{
			if (bemarSpawnPoint != null)
			{
				bemarSpawnPoint.MovableRegistered -= HandleOnMovableRegistered;
				bemarSpawnPoint.MovableUnregistered -= HandleOnMovableUnregistered;
			}
			if (cutterMachineProductSpawnPoint != null)
			{
				cutterMachineProductSpawnPoint.Closed -= HandleOnClosed;
			}
			Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
		}

		public bool IsProductValidForCuttingType(int id)
		{
			// In sushi modes only the sushi sliced-product table is checked and the cutting mode
			// is not used; otherwise the pizza table must list the ID for this machine's cutting
			// mode.
			if (GameManager.Me.GameState.HasFlag(GameState.Sushi) || GameManager.Me.GameState.HasFlag(GameState.SushiSandbox))
			{
				return Game.Configurations.Sushi.SlicedProducts.IsProductValidForCutting(id, out SushiSlicedProductsConfigurationNode.SushiSlicedProductDataCell _);
			}
			return Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(id, ProductCuttingMode, out SlicedProductData _);
		}

		public bool CanAddProduct(ProductPart pp)
		{
			return CanAddProduct(pp, out PizzaMachineProductAddResult _);
		}

		public bool CanAddProduct(ProductPart pp, out PizzaMachineProductAddResult result)
		{
			// Only uncut parts are accepted. A part with no Sliceable is rejected too, because the
			// null count does not equal zero.
			if (pp.Sliceable?.CutCount != 0)
			{
				result = PizzaMachineProductAddResult.ProductNotValid;
				return false;
			}
			return CanAddProduct(pp.ID, pp.stats.quantity, out result);
		}

		public bool CanAddProduct(int productID, float gramsWeight)
		{
			return CanAddProduct(productID, gramsWeight, out PizzaMachineProductAddResult _);
		}

		public bool CanAddProduct(int productID, float gramsWeight, out PizzaMachineProductAddResult result)
		{
			if (!IsProductValidForCuttingType(productID))
			{
				result = PizzaMachineProductAddResult.ProductNotValid;
				return false;
			}
			// The first product into an empty machine is accepted at any weight, because
			// MaximumGramsWeight is only set once that product is added.
			if (CurrentProductID == int.MinValue)
			{
				result = PizzaMachineProductAddResult.Ok;
				return true;
			}
			bool isSameProduct = CurrentProductID == productID;
			// Example: 1200 g inside, a limit of 1500 and 400 g offered gives 1600, which fails
			// with WrongMass.
			bool fitsWeight = CurrentProductGramsWeight + gramsWeight <= MaximumGramsWeight;
			result = PizzaMachineProductAddResult.Ok;
			// Flags are OR'd, so a different product that is also too heavy reports both
			// DifferentProduct and WrongMass.
			if (!isSameProduct)
			{
				result |= PizzaMachineProductAddResult.DifferentProduct;
			}
			if (!fitsWeight)
			{
				result |= PizzaMachineProductAddResult.WrongMass;
			}
			return isSameProduct && fitsWeight;
		}

		public void AddProduct(ProductPart pp)
		{
			if (CanAddProduct(pp))
			{
				AddProduct(pp.ID, pp.stats.quantity);
				productPartsInsideCutter.Add(pp);
			}
			else
			{
				// A rejected part is not kept; the transforms it lists in NullParentWhenInHand are
				// destroyed.
				pp.NullParentWhenInHand.ForEach(delegate (Transform element)
				{
					UnityEngine.Object.Destroy(element.gameObject);
				});
			}
		}

		public void AddProduct(int id, float gramsQuantity)
		{
			if (CanAddProduct(id, gramsQuantity) && IsProductValidForCuttingType(id))
			{
				if (CurrentProductID == int.MinValue)
				{
					// ProductSet fires only for the first product into an empty machine;
					// ProductAdded fires on every accepted add.
					this.ProductSet?.Invoke(this, id);
				}
				this.ProductAdded?.Invoke(this, id);
				// The limit comes from the pizza table: a BemarMaximumGramsWeight of 500 with the
				// default multiplier of 3 gives 1500. If no entry is found, the previous limit is
				// kept.
				if (CurrentProductID == int.MinValue && TryFindSlicedProductData(id, out var slicedProductData))
				{
					MaximumGramsWeight = slicedProductData.BemarMaximumGramsWeight * maximumGramsWeightMultiplier;
				}
				CurrentProductID = id;
				ProductsInsideMachine.Add(ProductData.New(id, gramsQuantity));
				// The total weight is recomputed from every batch instead of being added to.
				UpdateGramsQuantity();
			}
		}

		public bool CanCut()
		{
			return CanCut(out PizzaMachineError _);
		}

		public bool CanCut(out PizzaMachineError error)
		{
			// Errors build up as flags, so a running machine with no bemar returns Working and
			// NoBemar together.
			error = PizzaMachineError.None;
			if (IsRunning)
			{
				error |= PizzaMachineError.Working;
			}
			if (CurrentProductGramsWeight <= 0f)
			{
				error |= PizzaMachineError.Empty;
			}
			if (bemarAttached == null)
			{
				error |= PizzaMachineError.NoBemar;
			}
			else if (CurrentProductGramsWeight > 0f)
			{
				// Each batch is offered to the bemar at the smaller of its own weight and the
				// bemar's free capacity; one batch that fits is enough to allow cutting.
				bool anyBatchFits = false;
				for (int i = 0; i < ProductsInsideMachine.Count; i++)
				{
					float gramsQuantity = ProductsInsideMachine[i].GramsQuantity;
					float gramsWeightCanTake = bemarAttached.BemarContains.GramsWeightCanTake;
					float grams = Mathf.Min(gramsQuantity, gramsWeightCanTake);
					if (bemarAttached.BemarContains.CanAddProduct(CurrentProductID, grams, ProductCuttingMode))
					{
						anyBatchFits = true;
						break;
					}
				}
				if (!anyBatchFits)
				{
					error |= PizzaMachineError.CantAddAnyProductToBemar;
				}
			}
			return error == PizzaMachineError.None;
		}

		private bool CanCutStartButton(out CustomCursor canCut, out CustomCursor cantCut)
		{
			bool result = CanCut(out var error);
			canCut = CustomCursor.SwitchButton;
			cantCut = PresentationUtils.GetCustomCursorForPizzaMachineError(error);
			return result;
		}

		public void Cut()
		{
			if (!CanCut())
			{
				return;
			}
			int currentProductID = CurrentProductID;
			int batchesThatFit = 0;
			for (int i = 0; i < ProductsInsideMachine.Count; i++)
			{
				float gramsQuantity = ProductsInsideMachine[i].GramsQuantity;
				float gramsWeightCanTake = bemarAttached.BemarContains.GramsWeightCanTake;
				float grams = Mathf.Min(gramsQuantity, gramsWeightCanTake);
				if (bemarAttached.BemarContains.CanAddProduct(currentProductID, grams, ProductCuttingMode))
				{
					batchesThatFit++;
				}
			}
			if (batchesThatFit > 0)
			{
				float time = cuttingSecondsTime;
				// The unlocked perk halves the run, e.g. the default 5 seconds becomes 2.5.
				if (SkillSystem.TryGetPerkStatic(out InstantMachinesPizzaPerk perk) && perk.IsUnlock)
				{
					time /= 2f;
				}
				StartCoroutine(CuttingRoutine(time));
			}
		}

		public void EmptyContent()
		{
			// Ignored during a run. Otherwise it resets the product, batches and weight, and
			// destroys the tracked part objects.
			if (!IsRunning)
			{
				CurrentProductID = int.MinValue;
				ProductsInsideMachine.Clear();
				UpdateGramsQuantity();
				productPartsInsideCutter.ForEach(delegate (ProductPart element)
				{
					UnityEngine.Object.Destroy(element.gameObject);
				});
				productPartsInsideCutter.Clear();
			}
		}

		public void OnVirtualProductSphereHit(VirtualProductSphereTrigger sphere)
		{
			foreach (KeyValuePair<ProductPartStats, float> virtualProduct in sphere.virtualProducts)
			{
				// A mixture is split into its fluid ingredients for the sphere's quantity, and
				// each one is added as its own product; other products add their value times the
				// quantity, e.g. 0.5 × 4 = 2.
				if (virtualProduct.Key.productID == Constants.Me.fluidInfos.MixtureID)
				{
					foreach (KeyValuePair<int, float> fluidIngredient in virtualProduct.Key.GetFluidIngredients(sphere.quantity))
					{
						AddProduct(fluidIngredient.Key, fluidIngredient.Value);
					}
				}
				else
				{
					AddProduct(virtualProduct.Key.productID, virtualProduct.Value * sphere.quantity);
				}
			}
		}

		public bool IsSphereHitColliderValid(Collider collider)
		{
			return virtualSphereHitValidColliders.Contains(collider);
		}

		protected virtual void OnTriggerEnter(Collider collider)
		{
			// The layer's bit is tested against the mask, so colliders on any masked layer are
			// ignored.
			if (((1 << collider.gameObject.layer) & onTriggerEnterIgnoreLayers) != 0)
			{
				return;
			}
			ProductPart productPart = MovableBackup.TryGetComponent<ProductPart>(collider.gameObject, includeDisabled: true);
			// Skips parts already tracked and the part the player is holding, so a part is not
			// added twice.
			if (productPart != null && !productPartsInsideCutter.Contains(productPart) && Player.Me.ActivePart != productPart)
			{
				AddProduct(productPart);
			}
		}

		private IEnumerator CuttingRoutine(float cuttingTime)
		{
			// CutBegan reads CurrentProductID before the run starts; the bemar is locked for the
			// whole countdown.
			this.CutBegan?.Invoke(CurrentProductID);
			IsRunning = true;
			ActionRemainingTime = cuttingTime;
			MasterAudio.PlaySoundAndForget(cuttingSound);
			UpdateElementsByActiveState(active: true);
			// The countdown moves forward once per frame, by the frame's delta time.
			while (ActionRemainingTime > 0f)
			{
				UpdateActionRemainingTime();
				yield return null;
			}
			int currentProductID = CurrentProductID;
			for (int i = 0; i < ProductsInsideMachine.Count; i++)
			{
				float gramsQuantity = ProductsInsideMachine[i].GramsQuantity;
				// Free capacity is read again for each batch rather than once. Example: a 300 g
				// batch and 200 g free puts 200 g in and leaves 100 g in the batch.
				float gramsWeightCanTake = bemarAttached.BemarContains.GramsWeightCanTake;
				float grams = Mathf.Min(gramsQuantity, gramsWeightCanTake);
				if (!bemarAttached.BemarContains.CanAddProduct(currentProductID, grams, ProductCuttingMode))
				{
					continue;
				}
				bemarAttached.BemarContains.TryAddIngredient(currentProductID, grams, ProductCuttingMode, out var gramAdded, BemarContainsComponent.AddType.FromCutter);
				// A batch that was fully moved is removed, and the index is stepped back so the
				// next batch is not skipped.
				if (grams >= gramsQuantity)
				{
					ProductsInsideMachine.RemoveAt(i);
					i--;
				}
				else
				{
					ProductsInsideMachine[i].GramsQuantity -= grams;
				}
				UpdateGramsQuantity();
				this.ProductCut?.Invoke(currentProductID, grams, productCuttingMode);
			}
			UpdateTimeText();
			UpdateElementsByActiveState(active: false);
			IsRunning = false;
			// A run that moves every gram resets the machine through EmptyContent, which is
			// allowed now that IsRunning is false.
			if (Mathf.Approximately(CurrentProductGramsWeight, 0f))
			{
				EmptyContent();
			}
			MasterAudio.StopAllOfSound(cuttingSound);
		}

		private void UpdateElementsByActiveState(bool active)
		{
			// The button emission fades to white while running and to black when idle, over 0.1
			// seconds.
			buttonRenderer.material.DOColor(active ? Color.white : Color.black, "_EmissionColor", 0.1f);
			bemarSpawnPoint.IsLocked = active;
			if (bemarAttached != null)
			{
				bemarAttached.cantPickup = active;
			}
		}

		private void UpdateActionRemainingTime()
		{
			if (ActionRemainingTime > 0f)
			{
				float previousRemainingTime = ActionRemainingTime;
				// The upper bound is the current value, so the time only goes down and stops at
				// zero.
				ActionRemainingTime = Mathf.Clamp(ActionRemainingTime - Time.deltaTime, 0f, ActionRemainingTime);
				// The text is redrawn only when the whole-second ceiling changes: 3.01 to 2.99
				// goes from 4 to 3 and redraws, but 2.98 to 2.95 does not.
				if (Mathf.CeilToInt(ActionRemainingTime) != Mathf.CeilToInt(previousRemainingTime))
				{
					UpdateTimeText();
				}
			}
		}

		private void UpdateTimeText()
		{
			// Example: 75.2 seconds rounds up to 76 and shows 01:16.
			int totalSeconds = Mathf.CeilToInt(Mathf.Clamp(ActionRemainingTime, 0f, ActionRemainingTime));
			int minutes = totalSeconds / 60;
			int seconds = totalSeconds - minutes * 60;
			timeText.text = minutes.ToString("D2") + ":" + seconds.ToString("D2");
		}

		private bool TryFindSlicedProductData(int id, out SlicedProductData slicedProductData)
		{
			return Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(id, ProductCuttingMode, out slicedProductData);
		}

		private void HandleOnMovableUnregistered(IMovable obj)
		{
			// The spawn point's object is shown while no bemar sits on it and hidden while one is
			// registered; the events fire only when the spawn holds, or no longer holds, a
			// BemarBase.
			bemarSpawnPoint.gameObject.SetActive(true);
			if (bemarAttached == null)
			{
				this.BemarDetached?.Invoke();
			}
		}

		private void HandleOnMovableRegistered(IMovable obj)
		{
			bemarSpawnPoint.gameObject.SetActive(false);
			if (bemarAttached != null)
			{
				this.BemarAttached?.Invoke(bemarAttached);
			}
		}

		public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
		{
			base.OnHover(over, beforeClick, true);
			if (over)
			{
				shouldDisplayOnHover = true;
				// The hover info starts at once, with zero delay, while shouldDisplayOnHover stays
				// true.
				StartCoroutine(DisplayOnHover(0f));
			}
			else
			{
				shouldDisplayOnHover = false;
			}
		}

		protected override void sendInfoToHoverWindow()
		{
			if (!IsAttachedToMovableInHand)
			{
				CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
			}
		}

		private void UpdateGramsQuantity()
		{
			CurrentProductGramsWeight = 0f;
			ProductsInsideMachine.ForEach(delegate (ProductData x)
			{
				CurrentProductGramsWeight += x.GramsQuantity;
			});
		}

		private void HandleOnClosed()
		{
			// Closing the lid destroys the part objects, but their batches and weight stay in the
			// machine for cutting.
			productPartsInsideCutter.ForEach(delegate (ProductPart element)
			{
				UnityEngine.Object.Destroy(element.gameObject);
			});
			productPartsInsideCutter.Clear();
		}

		public ISavePack Save()
		{
			return new PizzaCutterMachineSave(this);
		}

		[Serializable]
		public class ProductData
		{
			private int productID;

			private float gramsQuantity;

			public int ProductID
			{
				get
				{
					return productID;
				}
				set
				{
					productID = value;
				}
			}

			public float GramsQuantity
			{
				get
				{
					return gramsQuantity;
				}
				set
				{
					gramsQuantity = value;
				}
			}

			public ProductData()
			{
			}

			public ProductData(int productID, float gramsQuantity)
			{
				this.productID = productID;
				this.gramsQuantity = gramsQuantity;
			}

			public static ProductData New(int productID, float gramsQuantity)
			{
				return new ProductData(productID, gramsQuantity);
			}
		}

		/// <summary>
		/// Holds the machine's state for saving. The batch list is assigned by reference, so it is
		/// the same list the machine uses.
		/// </summary>
		public class PizzaCutterMachineSave : ISavePack
		{
			public BemarInsidesType ProductCuttingMode;

			public int CurrentProductID;

			public bool IsRunning;

			public float MaximumGramsWeight;

			public float CurrentProductGramsWeight;

			public float ActionRemainingTime;

			public List<ProductData> ProductsInsideMachine;

			public void AfterLoad()
			{
				if (Game.KitchenServices?.ObjectContainer == null)
				{
					return;
				}
				// Restores into the first active registered machine whose cutting mode matches the
				// saved mode; if none matches, nothing is restored.
				CutterMachine cutterMachine = (from d in Game.KitchenServices.ObjectContainer.GetObjects<CutterMachine>(c => c.gameObject.activeInHierarchy)
					where d.ProductCuttingMode == ProductCuttingMode
					select d).FirstOrDefault();
				if (cutterMachine != null)
				{
					cutterMachine.productCuttingMode = ProductCuttingMode;
					cutterMachine.CurrentProductID = CurrentProductID;
					cutterMachine.IsRunning = IsRunning;
					cutterMachine.MaximumGramsWeight = MaximumGramsWeight;
					cutterMachine.CurrentProductGramsWeight = CurrentProductGramsWeight;
					cutterMachine.ActionRemainingTime = ActionRemainingTime;
					cutterMachine.ProductsInsideMachine = ProductsInsideMachine;
					if (cutterMachine.IsRunning)
					{
						// A saved run restarts from its remaining time, so CutBegan and the
						// cutting sound fire again.
						cutterMachine.StartCoroutine(cutterMachine.CuttingRoutine(cutterMachine.ActionRemainingTime));
					}
				}
			}

			public PizzaCutterMachineSave(CutterMachine cutter)
			{
				// A null machine leaves the default field values, including a null batch list.
				if (cutter != null)
				{
					ProductCuttingMode = cutter.ProductCuttingMode;
					CurrentProductID = cutter.CurrentProductID;
					IsRunning = cutter.IsRunning;
					MaximumGramsWeight = cutter.MaximumGramsWeight;
					CurrentProductGramsWeight = cutter.CurrentProductGramsWeight;
					ActionRemainingTime = cutter.ActionRemainingTime;
					ProductsInsideMachine = cutter.ProductsInsideMachine;
				}
			}

			public bool BinaryData(out int id, out byte[] data)
			{
				data = null;
				id = int.MinValue;
				return false;
			}

			public void DeserializeBinary(Dictionary<int, byte[]> data)
			{
			}

			public void BeforeSave()
			{
			}
		}
	}
}
