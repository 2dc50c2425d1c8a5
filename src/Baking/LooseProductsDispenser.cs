/*
 * Sells a chosen loose product either straight into a topping tool or as thrown physical
 * instances, charging the player's cash by quantity. SetLooseProductID is the only place that
 * changes the product: it updates the visuals and caches the dispenser data that every cost and
 * purchase method reads, and Awake, the setup window callback and the save's AfterLoad all go
 * through it. Each kind of dispense runs as a coroutine whose handler property tracks whether one
 * is running. Both kinds open the knob, wait the particle prewarm time, then charge and deliver.
 */
using WI;
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using LanleTix;

namespace Baking
{
	/// <summary>
	/// Registers with the kitchen object container and the save manager while alive. The container
	/// registration is what lets the save's AfterLoad find this instance by UniqueID.
	/// </summary>
	public class LooseProductsDispenser : Stand, IDispenser, ISaveable
	{
		// ID of the loose product of which this dispenser will spawn instances.
		// -1 means it is not set.
		public int LooseProductID { get; private set; } = -1;

		public LooseProductsDispenserType DispenserType => dispenserType;

		/// <summary>
		/// Key that ties a saved LooseProductsDispenserSave back to this instance on load;
		/// dispensers sharing a key would all receive the same product.
		/// </summary>
		[SerializeField]
		private string uniqueID;

		[SerializeField]
		private LooseProductsDispenserType dispenserType;

		/// <summary>
		/// When set, Awake starts the dispenser on defaultLooseProductID instead of -1; a loaded
		/// save can still replace it later through AfterLoad.
		/// </summary>
		[SerializeField]
		private bool setDefaultProductID;

		[SerializeField]
		private int defaultLooseProductID;

		[SerializeField]
		private bool allowDecorationProducts;

		[SerializeField]
		private bool allowNormalProducts;

		[SerializeField]
		private LooseProductsDispenserVisuals dispenserVisuals;

		[SerializeField]
		private Transform productSpawnPosition;

		/// <summary>
		/// Force for the throw of each spawned product instance, applied along
		/// productSpawnPosition's forward direction.
		/// </summary>
		[SerializeField]
		private float productThrowForce;

		/// <summary>
		/// Seconds a topping-tool fill lasts: handed to the tool along with the grams, and also
		/// waited before the knob closes.
		/// </summary>
		[SerializeField]
		private float virtualDispenseSecondsDuration = 1.5f;

		/// <summary>
		/// Non-null only while a topping-tool dispense runs; StartDispenseToToppingTool refuses to
		/// begin while it is set.
		/// </summary>
		private IEnumerator DispenseToToppingToolCoroutineHandler { get; set; }

		private IEnumerator DispenseProductInstancesCoroutineHandler { get; set; }

		private ContextObjectData SelfContextObjectData { get; set; }

		/// <summary>
		/// Cached config for the current product, refreshed by SetLooseProductID; null makes the
		/// cost and purchase methods return -1, 0 or false.
		/// </summary>
		private LooseProductDispenserData CurrentLooseProductDispenserData { get; set; }

		#region Served
		public LooseProductsDispenserVisuals DispenserVisuals => dispenserVisuals;
		#endregion

        #region ISaveable
        public string UniqueID 
		{ 
			get => uniqueID; 
			set => uniqueID = value; 
		}

		public bool SaveInDefaultSave => true;

		public int SavePriority => 0;
        #endregion

        public override void Awake()
		{
			base.Awake();
			SelfContextObjectData = GetComponent<ContextObjectData>();

			// SetLooseProductID is called even with -1, so the visuals and cached data match the
			// starting ID before anything queries them.
			if (setDefaultProductID)
				SetLooseProductID(defaultLooseProductID);
			else 
				SetLooseProductID(-1);
			Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
			Game.SaveLoadManager.RegisterToSave(this);
		}

        private void OnDestroy()
        {
			Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
			Game.SaveLoadManager.UnregisterFromSave(this);
		}

        #region Save
		[System.Serializable]
		private class LooseProductsDispenserSave : ISavePack
		{
			[JsonProperty]
			public int LooseProductID;

			[JsonProperty]
			private string uniqueId;

			public LooseProductsDispenserSave() { }

			/// <summary>
			/// Captures the key and the current product; the parameterless constructor above serves
			/// deserialization.
			/// </summary>
			public LooseProductsDispenserSave(LooseProductsDispenser cakeCoveringDispenser)
			{
				uniqueId = cakeCoveringDispenser.UniqueID;
				LooseProductID = cakeCoveringDispenser.LooseProductID;
			}

			/// <summary>
			/// Applies the saved product to every registered dispenser whose UniqueID matches; does
			/// nothing when no kitchen object container exists.
			/// </summary>
			public virtual void AfterLoad()
			{
				if (Game.KitchenServices?.ObjectContainer == null)
					return;

				foreach (var looseProductsDispenser in Game.KitchenServices.ObjectContainer.GetObjects<LooseProductsDispenser>(true))
				{
					if (looseProductsDispenser.UniqueID == uniqueId)
					{
						looseProductsDispenser.SetLooseProductID(LooseProductID);
					}
				}
			}

			public virtual void BeforeSave() { }

			/// <summary>
			/// This pack carries no binary payload: it returns false with null data, and its state
			/// travels only in the JSON fields.
			/// </summary>
			public virtual bool BinaryData(out int id, out byte[] data)
			{
				id = int.MinValue;
				data = null;
				return false;
			}

			public virtual void DeserializeBinary(Dictionary<int, byte[]> data) { }
		}

		public ISavePack SaveYourself() => new LooseProductsDispenserSave(this);
        #endregion

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
		{
			base.OnHover(over, beforeClick, LookForRange);
			if (over)
			{
				shouldDisplayOnHover = true;
                StartCoroutine(DisplayOnHover(0));
			}
			else
			{
				shouldDisplayOnHover = false;
			}

			// The hovered event fires both when the pointer enters and when it leaves.
			Game.Services.GetService<BakingService>()?.DispensersEvents?.NotifyLooseProductDispenserHovered(this);
		}

        public override void OnLeftClick()
        {
            base.OnLeftClick();
            if (SelfContextObjectData != null)
            {
                // With empty hands the context strategy runs with a null source; otherwise the
                // held movable's ContextObjectData is the source and this dispenser is the target.
                if (Player.Me.ActiveMovable == null)
                    LanleTix.Singleton<ContextStrategyController>.Me.Execute(null, SelfContextObjectData);
                else
                {
                    var contextObjectData = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
                    LanleTix.Singleton<ContextStrategyController>.Me.Execute(contextObjectData, SelfContextObjectData);
                }
            }

            Game.Services.GetService<BakingService>()?.DispensersEvents?.NotifyLooseProductDispenserClicked(this);
        }

        /// <summary>
        /// Stores the ID, refreshes the visuals (the content is hidden for -1) and re-caches the
        /// dispenser data for the new ID, in that order.
        /// </summary>
        public void SetLooseProductID(int looseProductID)
		{
			LooseProductID = looseProductID;

			dispenserVisuals?.UpdateStateForLooseProduct(looseProductID);
			CurrentLooseProductDispenserData = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(looseProductID);
        }

		#region Dispensers Handling
		public void StartDispenseToToppingTool(ToppingDecorationTool toppingDecorationTool, System.Action completed)
		{
			// A fill already in progress wins: the new request is rejected, but completed is still
			// invoked at once so the caller is not left waiting.
			bool canStart = DispenseToToppingToolCoroutineHandler == null;
			bool canAddProduct = canStart && toppingDecorationTool.CanAddProduct(LooseProductID);
			if (!canStart || !canAddProduct)
			{
				completed?.Invoke();
				return;
			}

			DispenseToToppingToolCoroutineHandler = DispenseToToppingToolCoroutine(toppingDecorationTool, completed);
			StartCoroutine(DispenseToToppingToolCoroutineHandler);
		}

		public void StopDispenseToToppingTool()
		{
			// Stopping here cuts the coroutine short, so neither its completed callback nor its
			// knob and particle closing runs.
			if (DispenseToToppingToolCoroutineHandler != null)
			{
				StopCoroutine(DispenseToToppingToolCoroutineHandler);
				DispenseToToppingToolCoroutineHandler = null;
			}
		}

		/// <summary>
		/// Divides the price of the whole product group by its stats quantity; for example, a price
		/// of 12 over 400 gives 0.03 per unit. Returns -1 when the ID has no product group.
		/// </summary>
		public float GetCostPerQuantity()
		{
			var productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(LooseProductID);
			if (productGroup == null)
			{
				return -1;
			}

			var totalPrice = PresentationUtils.GetPrice(productGroup);
			var quantityOnTotalPrice = productGroup.stats.quantity;
			float costPerQuantity = totalPrice / quantityOnTotalPrice;

			return costPerQuantity;
		}

        public float GetSingleProductInstanceCost()
        {
            if (CurrentLooseProductDispenserData == null)
				return -1;

			// Example: 10 units per instance at 0.03 each gives 0.3.
			return CurrentLooseProductDispenserData.GetQuantityPerInstance() * GetCostPerQuantity();
        }

        /// <summary>
        /// Largest quantity the cash covers, rounded down to whole instances. With cash 95, a cost
        /// of 0.5 and 10 units per instance: 95/0.5 = 190, 190/10 = 19 instances, so 190. A zero
        /// cost returns float.MaxValue, and no cached data returns 0.
        /// </summary>
        public float GetMaximumQuantityPlayerCanBuy()
        {
			LooseProductDispenserData looseProductDispenserData = CurrentLooseProductDispenserData;
			if (looseProductDispenserData == null)
				return 0f;

			float costPerStat = GetCostPerQuantity();
			if (costPerStat == 0f)
				return float.MaxValue;

			float gramsMultiple = looseProductDispenserData.GetQuantityPerInstance();
			int affordableInstances = Mathf.FloorToInt((PlayerStats.Me.Cash / costPerStat) / gramsMultiple);
			return affordableInstances * gramsMultiple;
		}

		public bool CanPurchaseSingleProductInstance()
        {
			LooseProductDispenserData looseProductDispenserData = CurrentLooseProductDispenserData;
			if (looseProductDispenserData == null)
				return false;

			// Uses the same price as GetSingleProductInstanceCost. This check is the loop
			// condition of DispenseProductInstancesCoroutine, which stops once cash can't cover
			// one more instance.
			float priceToSpend = looseProductDispenserData.GetQuantityPerInstance() * GetCostPerQuantity();
			return PlayerStats.Me.Cash >= priceToSpend;
		}

        public void StartDispenseProductInstances(float delayBetweenSpawn, System.Action completed)
        {
			// Unlike the topping-tool path, a new request replaces a running one; the replaced
			// coroutine is stopped before its end, so its completed callback never fires.
			if (DispenseProductInstancesCoroutineHandler != null)
				StopCoroutine(DispenseProductInstancesCoroutineHandler);

			if (CurrentLooseProductDispenserData == null)
            {
                completed?.Invoke();
				return;
            }

			DispenseProductInstancesCoroutineHandler = DispenseProductInstancesCoroutine(delayBetweenSpawn, completed);
            StartCoroutine(DispenseProductInstancesCoroutineHandler);
        }

        public void StopDispenseProductInstances()
        {
			if (DispenseProductInstancesCoroutineHandler != null)
            {
				StopCoroutine(DispenseProductInstancesCoroutineHandler);
				DispenseProductInstancesCoroutineHandler = null;
            }

			// Audio and visuals are closed down here as well, because stopping the coroutine skips
			// its own closing steps.
			MasterAudio.StopAllSoundsOfTransform(transform);
			dispenserVisuals?.StopDispenseParticles();
			dispenserVisuals.PlayCloseOutput();
		}

        protected virtual void Update()
        {
            if (!GUIGenericWindow.AnyWindowActive)
            {
                TryDisplayHint();
                // Opening the setup window needs no GUI window active and this dispenser as the
                // hovered clickable. The callback applies the chosen ID, raises the changed event
                // and refreshes the hover window.
                if (Game.KitchenServices.KitchenInput.hoveredClickable == this &&
                    Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_UI_setupdspr"))
                {
                    Game.Services.GetService<BakingService>()?.DispensersEvents?.NotifyLooseProductDispenserSetupOpened(this);
                    Game.UIFacade.ShowLooseProductsDispenserSetup(LooseProductID, dispenserType, (int newLooseProductID) =>
                    {
                        SetLooseProductID(newLooseProductID);
                        Game.Services.GetService<BakingService>()?.DispensersEvents?.NotifyLooseProductDispenserChanged(this);
                        sendInfoToHoverWindow();
                    });
                }
            }
        }

        protected virtual void TryDisplayHint()
        {
            if (IsHovered)
            {
                // Runs only while hovered with a movable in hand and a context available; the
                // result of the button query is ignored.
                if (!Player.Me.ActiveMovable.IsNull() && LanleTix.Singleton<ContextStrategyController>.Me.IsAvailableContext(null, null, null))
                {
                    Game.Input.LeftClick.GetButtonDown(true, "tut_pourtoppings");
                }
            }
        }

		protected override void sendInfoToHoverWindow()
		{
			base.sendInfoToHoverWindow();
			GUIKitchen.Me.hoverWindow.Show(this);
		}

		private IEnumerator DispenseToToppingToolCoroutine(ToppingDecorationTool toppingDecorationTool, System.Action completed)
		{
			// Grams are capped by both the tool's remaining capacity and what the cash covers: a
			// capacity of 150 with 190 affordable gives 150.
			float toolController = toppingDecorationTool.ToolRemainingGramsCapacity;
			float playerController = GetMaximumQuantityPlayerCanBuy();
			float gramsToPurchase = Mathf.Min(toolController, playerController);
			bool canPurchase = (gramsToPurchase > 0f) && (PlayerStats.Me.Cash > gramsToPurchase * GetCostPerQuantity());
			if (canPurchase)
			{
				dispenserVisuals?.PlayOpenOutput();
				dispenserVisuals?.PlayDispenseParticles(enableLoop: false);
				yield return new WaitForSeconds(dispenserVisuals.EstimatedPrewarmTime);

				// Cash is taken only after the prewarm wait, at grams × cost per quantity. Then
				// the tool receives the grams, and the pouring display gets the same amount with
				// stats cloned for it.
				PlayerStats.Me.ChangeCash(-gramsToPurchase * GetCostPerQuantity(), PlayerStats.CashType.PRODUCTS);
				toppingDecorationTool.AddLooseProduct(LooseProductID, gramsToPurchase, virtualDispenseSecondsDuration);
				PlaySound("AddingSprinklesStart");
				var group = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(LooseProductID);
				var stats = group.stats.CloneToPartStats(LooseProductID, group.type, gramsToPurchase);
				GUIKitchen.Me.pouring.ReportDelta(gramsToPurchase, gameObject, false, true, new Dictionary<ProductPartStats, float> { { stats, gramsToPurchase } });
				
				yield return new WaitForSeconds(virtualDispenseSecondsDuration);
				PlaySound("AddingSprinklesStartLoop");
				dispenserVisuals?.PlayCloseOutput();
				dispenserVisuals?.StopDispenseParticles();
			}

			// The handler is cleared before completed runs, so the callback can start a new fill
			// straight away.
			DispenseToToppingToolCoroutineHandler = null;
			completed?.Invoke();
		}

        private IEnumerator DispenseProductInstancesCoroutine(float delayBetweenSpawn, System.Action completed)
        {
			// Particles play in a loop, and only if the product's data asks for them while
			// spawning instances.
			dispenserVisuals.PlayOpenOutput();
			if (CurrentLooseProductDispenserData.PlayParticlesSpawningInstances)
				dispenserVisuals.PlayDispenseParticles(enableLoop: true);

			yield return new WaitForSeconds(dispenserVisuals.EstimatedPrewarmTime);
			PlaySound("AddingSprinklesStart");
			// Spawns one instance every delayBetweenSpawn seconds until the cash no longer covers
			// another; each spawn charges its own price.
			while (CanPurchaseSingleProductInstance())
            {
				SpawnSingleProductInstance();
				yield return new WaitForSeconds(delayBetweenSpawn);
				PlaySound("AddingSprinklesStartLoop");
			}

			MasterAudio.StopAllSoundsOfTransform(transform);
			dispenserVisuals?.StopDispenseParticles();
			dispenserVisuals.PlayCloseOutput();
			completed?.Invoke();
		}

		private void SpawnSingleProductInstance()
        {
            #region Pay Player
            // Charges before spawning, at quantity per instance × cost per quantity; for example,
            // 10 × 0.03 = 0.3.
            float quantityDelta = CurrentLooseProductDispenserData.GetQuantityPerInstance();
			float pricePerQuantity = GetCostPerQuantity();
			float priceDelta = quantityDelta * pricePerQuantity;
			PlayerStats.Me.ChangeCash(-priceDelta, PlayerStats.CashType.PRODUCTS);
			#endregion

			#region Setup Actually Movable
			// The prefab is loaded from the PARTS asset bundle, named by the product ID, and
			// placed at the spawn point.
			GameObject productInstanceObject = Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, LooseProductID.ToString()), productSpawnPosition.position, Quaternion.identity);
			ProductPart productPartInstance = productInstanceObject.GetComponent<ProductPart>();
			var group = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(LooseProductID);
			// The stats are cloned for exactly one instance's quantity, so the part carries what
			// was charged for.
			productPartInstance.stats = group.stats.CloneToPartStats(LooseProductID, group.type, quantityDelta);
			GUIKitchen.Me.pouring.ReportDelta(quantityDelta, gameObject, false, true, new Dictionary<ProductPartStats, float> { { productPartInstance.stats, quantityDelta } });
			LanleTix.Singleton<ActionsManager>.Me.Throw(productPartInstance, productSpawnPosition.forward, true, productThrowForce, true);
            #endregion
        }

        private void PlaySound(string soundName)
        {
            // Empty names are skipped. Sounds play in 3D at this transform, which is what lets
            // StopAllSoundsOfTransform stop them.
            if (!string.IsNullOrEmpty(soundName))
            {
				MasterAudio.PlaySound3DAtTransformAndForget(soundName, transform);
			}
        }
		#endregion
    }
}
