/*
 * Runs a sauce-making work stand: ingredients poured into its container become, after a timed run,
 * one sauce added to the bemar at its spawn point. MakeSauce checks the state through
 * CanMakeSauce, then a coroutine builds the sauce stats, counts the timer down while feeding the
 * visuals, moves the clamped quantity into the bemar and subtracts it from the container. Handlers
 * wired in Awake and unwired in OnDestroy keep the indicators and IngredientsChanged listeners in
 * step with bemar and container changes. Save data records contents and the remaining timer, so a
 * load can resume a run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanleTix;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Events;

namespace Pizza {
	public class PizzaSauceMachine : WorkStand, IOpenable, IProductPartTransferHandler, IUIPresentable {
		public delegate void BemarAttachedDelegate(BemarBase bemarBase);
		
		public event BemarAttachedDelegate BemarAttached;
		
		public event Action BemarDetached;
		
		public event Action MakeSauceBegan;
		
		public event Action IngredientsChanged;
		
		public event Action<PizzaSauceStats, float> MakeSauceEnd;
		
		[SerializeField]
		private string localizationID;
		
		[SerializeField]
		protected PizzaSauceMachineVisuals machineVisuals;
		
		[SerializeField]
		private PizzaMachineBemarSpawnPoint bemarSpawnPoint;
		
		[SerializeField]
		private PizzaSauceMachineContainer productsContainer;
		
		[SerializeField]
		private SpawnPoint transferProductPartsSpawnPoint;
		
		[SerializeField]
		protected GameObject bemarLockGameObject;

		[SerializeField]
		private Sprite presentationIcon;

		[HeaderAttribute("[ Sound Handling ]")]
		[SerializeField]
		protected string makeSauceSound;

		[SerializeField]
		private string openLidSound;

		[SerializeField]
		private string closeLidSound;
		
		/// <summary>
		/// Null when the spawn point is empty or holds something that is not a BemarBase, which is
		/// why callers check IsNull first.
		/// </summary>
		public BemarBase CurrentAttachedBemar {
			get {
				return bemarSpawnPoint.spawn as BemarBase;
			}
		}

		public PizzaSauceMachineContainer Container {
			get {
				return productsContainer;
			}
		}

		public bool ProductAddUIInfoActive {
			get; set;
		} = true;

		public string LocalizationID {
			get {
				return localizationID;
			}
		}

		public bool IsOpened {
			get; private set;
		} = false;

		public bool IsRunning {
			get; protected set;
		} = false;

		public float IsRunningTimer {
			get; protected set;
		} = 0.0f;

		public bool IsFull {
			get {
				return productsContainer.IsFull;
			}
		}

		public bool IsEmpty {
			get {
				return productsContainer.IsEmpty;
			}
		}

		public IReadOnlyDictionary<int, float> CurrentIngredients {
			get {
				return productsContainer.CurrentIngredients;
			}
		}

		public PizzaMachineBemarSpawnPoint BemarSpawnPoint {
			get {
				return bemarSpawnPoint;
			}
		}

		/// <summary>
		/// When set, the next run swaps the poured ingredients for the OverriddenCreateSauceID
		/// recipe if the poured mix yields a different recipe; the coroutine clears the flag after
		/// each run.
		/// </summary>
		public bool OverrideCreateSauceID {
			get; set;
		} = false;

		public int OverriddenCreateSauceID {
			get; set;
		} = -1;

		/// <summary>
		/// True after a run whose ingredients were replaced by the override recipe; reset at the
		/// start of every run.
		/// </summary>
		public bool OverriddenCurrentSauceIngredients {
			get; protected set;
		} = false;
		
		public Sprite PresentationIcon {
			get {
				return this.presentationIcon;
			}
		}

		[SerializeField]
		private string presentationNameLocalizationKey = "DLC_Pizza_cookingProcessor";

		public string PresentationNameLocalizationKey {
			get {
				return this.presentationNameLocalizationKey;
			}
		}

		public bool MachineUseIsLocked {
			get; set;
		} = false;

		/// <summary>
		/// Decides whether the lock object stays shown once a run ends; during a run the lock is
		/// shown regardless.
		/// </summary>
		protected bool BemarInMachineLocked {
			get; set;
		} = false;

		private bool CanMakeSauce() {
			PizzaMachineError _;
			return CanMakeSauce(out _);
		}

		/// <summary>
		/// Collects every blocking reason as flags instead of stopping at the first, so the cursor
		/// can reflect the combination. An open lid counts as Working, and BemarNotEmpty is checked
		/// only when a bemar exists. For example an empty machine with no bemar yields Empty and
		/// NoBemar and returns false.
		/// </summary>
		private bool CanMakeSauce(out PizzaMachineError error) {
			error = PizzaMachineError.None;
			if (IsRunning || IsOpened) {
				error |= PizzaMachineError.Working;
			}
			if (IsEmpty) {
				error |= PizzaMachineError.Empty;
			}
			if (CurrentAttachedBemar.IsNull()) {
				error |= PizzaMachineError.NoBemar;
			}
			else if (!CurrentAttachedBemar.IsEmpty) {
				error |= PizzaMachineError.BemarNotEmpty;
			}
			if (MachineUseIsLocked) {
				error |= PizzaMachineError.Locked;
			}
			return error==PizzaMachineError.None;
		}

		/// <summary>
		/// Serves as the start button's click check: canMake is always the switch cursor, and
		/// cantMake is picked from the error flags.
		/// </summary>
		public bool CanMakeSauceStartButton(out CustomCursor canMake, out CustomCursor cantMake) {
			PizzaMachineError error;
			bool result = CanMakeSauce(out error);
			canMake = CustomCursor.SwitchButton;
			cantMake = PresentationUtils.GetCustomCursorForPizzaMachineError(error);
			return result;
		}

		/// <summary>
		/// A negative customTimer means the default run time; a save load passes the remaining time
		/// instead. Ingredients and quantity are read here, at the start of the run.
		/// </summary>
		public void MakeSauce(float customTimer = -1f) {
			if (!CanMakeSauce()) {
				return;
			}
			StartCoroutine(SauceMakeCoroutine(this.productsContainer.CurrentIngredients, this.productsContainer.CurrentQuantityUnits, customTimer));
		}

		public void EmptyContent() {
			this.productsContainer.Empty();
			UpdateVisualsIndicators();
		}

		public void OpenClose(bool open = true, Action onEnd = null) {
			// While a lid animation plays, the same call is queued to run again once the animation
			// stops.
			if (this.machineVisuals.IsAnimatingLid)
			{
				Game.Coroutines.StartWaitForPredicate(delegate()
				{
					return !this.machineVisuals.IsAnimatingLid;
				}, delegate()
				{
					this.OpenClose(open, onEnd);
				}, 0f);
			}
			// Opening plays its sound and starts the lid animation; the visuals ignore a trigger
			// while another lid animation is running.
			if (open)
			{
				MasterAudio.PlaySound3DAtTransformAndForget(this.openLidSound, base.transform, 1f, null, 0f, null, null);
				this.machineVisuals.TriggerOpenLid(onEnd);
				return;
			}
			// Closing chains the close sound and clearing IsOpened, then destroying the
			// container's product parts, then the caller's callback, all run once the close
			// animation reaches its closed state.
			Action action = delegate() {
				MasterAudio.PlaySound3DAtTransformAndForget(this.closeLidSound, base.transform, 1f, null, 0f, null, null);
				this.IsOpened = false;
			};
			action = (Action)Delegate.Combine(action, new Action(this.productsContainer.DestroyProductParts));
			action = (Action)Delegate.Combine(action, onEnd);
			this.machineVisuals.TriggerCloseLid(action);
		}

		/// <summary>
		/// Each subscription made here is removed in OnDestroy; the closing UpdateVisualsIndicators
		/// sets the indicators for whatever the spawn point and container hold at start.
		/// </summary>
		public override void Awake() {
			base.Awake();
			if (this.bemarSpawnPoint.IsNotNull()) {
				this.bemarSpawnPoint.MovableRegistered += this.HandleOnBemarRegistered;
				this.bemarSpawnPoint.MovableUnregistered += this.HandleOnBemarUnregistered;
			}
			if (this.productsContainer.IsNotNull()) {
				this.productsContainer.IngredientsChanged += UpdateVisualsIndicators;
				this.productsContainer.IngredientAdded += this.HandleOnIngredientAdded;
			}
			Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
			UpdateVisualsIndicators();
		}

		/// <summary>
		/// With nothing in hand the click does nothing, and with a bemar it goes to the bemar spawn
		/// point. A container that can hold movables is ignored when none of its parts fit the
		/// remaining capacity; otherwise the held object and this stand go through the context
		/// strategy controller.
		/// </summary>
		public override void OnLeftClick() {
			IMovable activeMovable = Player.Me.ActiveMovable;
			if (!activeMovable.IsNotNull()) {
				return;
			}
			if (activeMovable is BemarBase) {
				BemarSpawnPoint.OnLeftClick();
				return;
			}
			if (activeMovable is Container container && !container.Parts.Any(CanTransferProductPart) && container.CanContainMovables) {
				return;
			}
			ContextObjectData componentOnWorkStand = base.GetComponent<ContextObjectData>();
			ContextObjectData activeMovableContextsObjectData = activeMovable.gameObject.GetComponent<ContextObjectData>();
			LanleTix.Singleton<ContextStrategyController>.Me.Execute(activeMovableContextsObjectData, componentOnWorkStand);
		}

		public override ISavePack SaveYourself() {
			return new PizzaSauceMachineSaveData().Set(this);
		}

		/// <summary>
		/// A part fits only when its whole quantity is within what the container can still take;
		/// there is no partial transfer.
		/// </summary>
		public bool CanTransferProductPart(ProductPart productPart) {
			return productPart.Quantity <= this.Container.QuantityCanTake;
		}

		public void TransferProductPart(ProductPart productPart) {
			if (!CanTransferProductPart(productPart)) {
				return;
			}
			// The part's contents go into the container before the part itself is picked into the
			// transfer spawn point.
			this.Container.AddProductPart(productPart);
			LanleTix.Singleton<ActionsManager>.Me.Pick(productPart, null, this.transferProductPartsSpawnPoint, false, false);
		}

		protected void SubtractVolume(float quantityUnits) {
			this.Container.SubtractVolume(quantityUnits);
			UpdateVisualsIndicators();
		}

		/// <summary>
		/// Keeps the lock object's visibility equal to the stored lock state.
		/// </summary>
		public void SetBemarInMachineLocked(bool lockedState) {
			this.BemarInMachineLocked = lockedState;
			this.bemarLockGameObject?.SetActive(this.BemarInMachineLocked);
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			if (this.bemarSpawnPoint.IsNotNull()) {
				this.bemarSpawnPoint.MovableRegistered -= this.HandleOnBemarRegistered;
				this.bemarSpawnPoint.MovableUnregistered -= this.HandleOnBemarUnregistered;
			}
			if (this.productsContainer.IsNotNull()) {
				this.productsContainer.IngredientsChanged -= UpdateVisualsIndicators;
				this.productsContainer.IngredientAdded -= this.HandleOnIngredientAdded;
			}
			Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
		}

		public override void OnHover(bool over, bool beforeClick, bool LookForRange = true) {
			if (Player.Me.ActiveMovable is BemarBase) {
				ShowOutline(over, beforeClick);
				return;
			}
			base.OnHover(over, beforeClick, true);
			if (over) {
				shouldDisplayOnHover = true;
				base.StartCoroutine(DisplayOnHover(0f));
				return;
			}
			shouldDisplayOnHover = false;
		}

		protected override void sendInfoToHoverWindow() {
			// The hover window is skipped while this stand is attached to the movable in hand.
			if (!IsAttachedToMovableInHand) {
				CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
			}
		}

		/// <summary>
		/// Contents are restored first so the resumed run's CanMakeSauce sees a non-empty machine;
		/// the saved timer then continues the run instead of the default duration.
		/// </summary>
		private void ApplySave(PizzaSauceMachineSaveData saveData) {
			productsContainer.AddIngredientsQuantity(saveData.productsQuantities);
			if (saveData.isRunning) {
				MakeSauce(saveData.timer);
			}
		}

		public virtual IEnumerator SauceMakeCoroutine(Dictionary<int, float> ingredients, float quantityUnits, float customTimer = -1f) {
			OverriddenCurrentSauceIngredients = false;
			// The first CreateSauce only learns the poured mix's recipe; with an override
			// requested and a different recipe, the ingredients become the override recipe scaled
			// by quantityUnits, and the sauce is built again from whichever set is current.
			PizzaSauceStats pizzaSauce = PizzaHelpers.CreateSauce(ingredients, out string _);
			if (OverrideCreateSauceID && pizzaSauce.RecipeID != OverriddenCreateSauceID) {
				ingredients = GetOverriddenPizzaSauceIngredients(quantityUnits);
				OverriddenCurrentSauceIngredients = true;
			}
			pizzaSauce = PizzaHelpers.CreateSauce(ingredients, out string _);
			OverrideCreateSauceID = false;
			InvokeMakeSouceBegan();
			IsRunning = true;
			bemarLockGameObject?.SetActive(true);
			machineVisuals.PlaySteamParticles();
			if (!string.IsNullOrEmpty(makeSauceSound)) {
				MasterAudio.PlaySound3DAtTransform(makeSauceSound, base.transform);
			}
			// The default run is 6 seconds, halved to 3 when the instant-machines perk is
			// unlocked; a custom timer, as from a save, is never halved.
			IsRunningTimer = customTimer >= 0 ? customTimer : 6;
			if (customTimer < 0 && SkillSystem.TryGetPerkStatic(out InstantMachinesPizzaPerk perk) && perk.IsUnlock) {
				IsRunningTimer /= 2;
			}
			// Counts down once per frame and may end slightly below zero, which the label shows as
			// zero.
			while (IsRunningTimer > 0)
			{
				IsRunningTimer -= Time.deltaTime;
				machineVisuals.SetProcessingRemainingTime(IsRunningTimer);
				yield return null;
			}
			// The moved amount is capped at what the bemar can take; for example 10 units poured
			// into a bemar that can take 8 adds 8, subtracts 8 from the container and leaves 2.
			quantityUnits = Mathf.Clamp(quantityUnits, 0, CurrentAttachedBemar.BemarContains.GramsWeightCanTake);
			CurrentAttachedBemar.BemarContains.TryAddIngredient(pizzaSauce.RecipeID, pizzaSauce, quantityUnits, BemarInsidesType.Sauce, BemarContainsComponent.AddType.FromSauceMachine);
			machineVisuals.StopSteamParticles();
			if (!string.IsNullOrEmpty(makeSauceSound)) {
				MasterAudio.StopSoundGroupOfTransform(base.transform, makeSauceSound);
			}
			IsRunning = false;
			// After the run the lock object falls back to the lock state set through
			// SetBemarInMachineLocked.
			bemarLockGameObject?.SetActive(BemarInMachineLocked);
			SubtractVolume(quantityUnits);
			InvokeMakeSauceEnd(quantityUnits, pizzaSauce);
		}

		protected void InvokeMakeSauceEnd(float quantityUnits, PizzaSauceStats pizzaSauce) {
			this.MakeSauceEnd?.Invoke(pizzaSauce, quantityUnits);
		}

		protected void InvokeMakeSouceBegan() {
			this.MakeSauceBegan?.Invoke();
		}

		/// <summary>
		/// Recipe amounts are multiplied by quantityUnits; the keys are copied into a list so
		/// values can be rewritten while iterating. For example amounts of 0.5 and 0.5 with 4 units
		/// become 2 and 2.
		/// </summary>
		private Dictionary<int, float> GetOverriddenPizzaSauceIngredients(float quantityUnits) {
			Dictionary<int, float> ingredients = Game.Configurations.Pizza.Recipes.GetRecipe(OverriddenCreateSauceID, PizzaRecipeType.SauceRecipe).GetIngredients();
			foreach (int ingredientID in new List<int>(ingredients.Keys)) {
				ingredients[ingredientID] *= quantityUnits;
			}
			return ingredients;
		}
		
		/// <summary>
		/// BemarDetached fires only if no bemar remains after the removal.
		/// </summary>
		private void HandleOnBemarUnregistered(IMovable movable) {
			UpdateVisualsIndicators();
			if (CurrentAttachedBemar.IsNull()) {
				this.BemarDetached?.Invoke();
			}
		}
		
		/// <summary>
		/// BemarAttached fires only if the spawn point now holds a bemar.
		/// </summary>
		private void HandleOnBemarRegistered(IMovable movable) {
			UpdateVisualsIndicators();
			if (CurrentAttachedBemar.IsNotNull()) {
				this.BemarAttached?.Invoke(CurrentAttachedBemar);
			}
		}
		
		/// <summary>
		/// Refreshes every indicator from current state, then notifies IngredientsChanged
		/// listeners, so it runs on bemar changes as well as container changes.
		/// </summary>
		private void UpdateVisualsIndicators() {
			machineVisuals.SetActiveNoBemarIndicator(CurrentAttachedBemar.IsNull());
			machineVisuals.SetActiveBemarNotEmptyIndicator(CurrentAttachedBemar.IsNotNull() && !CurrentAttachedBemar.IsEmpty);
			machineVisuals.SetActiveMachineIsEmptyIndicator(IsEmpty);
			machineVisuals.SetActiveMachineIsFullIndicator(IsFull);
			this.IngredientsChanged?.Invoke();
		}

		private void HandleOnIngredientAdded(int ingredientID, float ingredientAmount) {
			// ProductAddUIInfoActive lets callers mute the pouring report while adding
			// ingredients.
			if (ProductAddUIInfoActive) {
				CS.GUI.GUIKitchen.Me?.pouring?.ReportPouring(this, ingredientID);
			}
		}

		/// <summary>
		/// productsQuantities holds the container's current ingredient dictionary, and timer holds
		/// the remaining run time, meaningful only when isRunning is set.
		/// </summary>
		public class PizzaSauceMachineSaveData : WorkStandSave {
			public Dictionary<int, float> productsQuantities;

			public bool isRunning;

			public float timer;

			public override WorkStandSave Set(WorkStand stand) {
				base.Set(stand);
				PizzaSauceMachine machine = (PizzaSauceMachine) stand;
				this.productsQuantities = machine.productsContainer.CurrentIngredients;
				this.isRunning = machine.IsRunning;
				this.timer = machine.IsRunningTimer;
				return this;
			}

			public override void AfterLoad() {
				base.AfterLoad();
				// Finds the stand by its saved id after loading and hands itself to ApplySave; an
				// unmatched id is only logged.
				PizzaSauceMachine sauceMachine = Game.KitchenServices.Stands.GetWorkStand(this.id) as PizzaSauceMachine;
				if (sauceMachine.IsNotNull()) {
					sauceMachine.ApplySave(this);
					return;
				}
				Debug.LogError(string.Format("Failed to load PizzaSauceMachine of id {0}.", this.id));
			}
		}
	}
}
