/*
 * Runs a rice cooker work stand: ingredients collect in a RiceCookerContainer, and CookRice, once
 * CanCookRice passes, starts a coroutine that counts CookRemainingTime down every frame. When the
 * timer runs out, the container contents become a single cooked-rice ProductPartStats and the
 * container is cleared. TakeCookedRice hands that rice out in portions until what remains is less
 * than the configured portion size, and then the cooker empties itself. Events report each stage
 * to listeners, and IsOpened, IsRunning, MachineUseIsLocked and container state together gate
 * cooking. The nested save class stores the running flag, remaining time and cooked rice; on load
 * the cooker either restarts cooking with the saved time or restores the cooked rice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using Configuration;
using LanleTix;
using UnityEngine;
using UnityEngine.Events;

namespace Sushi
{
    /// <summary>
    /// Prepares ingredients into SushiRice by mixing them together until they change state and quantity.
    /// Ingredients are dropped in like a container and outputs a batch of processed product.
    /// </summary>
    public class RiceCooker : WorkStand, IOpenable, IUIPresentable
    {
        public event Action CookRiceBegan;
        public event Action IngredientsChanged;
        /// <summary>
        /// Raised after the cooked rice has been created, so handlers can read CurrentCookedRiceId
        /// and quantity.
        /// </summary>
        public event RiceCookedDelegate RiceCooked;
        public event Action CookedRiceSubtracted;
        public event Action Emptied;
        public event Action Clicked;
        
        public delegate void RiceCookedDelegate(int cookedRiceId, float cookedQuantity);

        [Header("Rice Cooker")]
        [SerializeField] private float defaultCookDuration = 6;

        public Renderer Renderer => cookerRenderer;
        public bool IsOpened { get; private set; }
        public bool IsRunning { get; private set; }
        public float CookRemainingTime { get; private set; }

        public bool IsFull => container.IsFull;
        public bool IsEmpty => container.IsEmpty;
        public float Capacity => container.MaximumQuantityUnits;

        public bool HasCookedRice => currentCookedRice != null;
        /// <summary>
        /// Both of these throw when there is no cooked rice; check HasCookedRice first.
        /// </summary>
        public int CurrentCookedRiceId => currentCookedRice.productID;
        public float CurrentCookedRiceQuantity => currentCookedRice.quantity;
        
        [SerializeField] private string localizationID;
        
        [SerializeField] protected RiceCookerVisuals machineVisuals;
        [SerializeField] private RiceCookerContainer container;
        
        [SerializeField] private Sprite presentationIcon;
        [SerializeField] private string presentationNameLocalizationKey;

        [SerializeField] private Renderer cookerRenderer;

        private ProductPartStats currentCookedRice;
        
        public Sprite PresentationIcon => presentationIcon;
        public string PresentationNameLocalizationKey => presentationNameLocalizationKey;

        /// <summary>
        /// Set from outside; it only adds the Locked flag in CanCookRice.
        /// </summary>
        public bool MachineUseIsLocked { get; set; }

        private Dictionary<int, float> GetCurrentIngredients()
        {
            var result = new Dictionary<int, float>();
            GetCurrentIngredients(result);
            return result;
        }

        /// <summary>
        /// Fills a caller-owned dictionary; the private overload above builds a new one on every
        /// call.
        /// </summary>
        public void GetCurrentIngredients(Dictionary<int, float> result)
        {
            container.FetchIngredientsQuantity(result);
        }
        
        public bool CanCookRice()
        {
            return CanCookRice(out _);
        }
        
        /// <summary>
        /// Flags are OR-ed, so every failing reason is reported together; a running, empty cooker
        /// gives Working | Empty. An open lid counts as Working.
        /// </summary>
        public bool CanCookRice(out RiceCookerError error)
        {
            error = RiceCookerError.None;
            if (IsRunning || IsOpened)
                error |= RiceCookerError.Working;
            if (IsEmpty)
                error |= RiceCookerError.Empty;
            if (MachineUseIsLocked)
                error |= RiceCookerError.Locked;
            if (!ContainsEssentialIngredients())
                error |= RiceCookerError.MissingEssentialIngredients;
            
            return error == RiceCookerError.None;
        }
        
        /// <summary>
        /// Each configured group needs at least one of its ids among the attached parts or virtual
        /// parts. Example: group {5, 7} with ingredients {7, 9} keeps {7} and passes; group {3}
        /// leaves an empty set and fails. With no groups configured the result is true.
        /// </summary>
        private bool ContainsEssentialIngredients()
        {
            var essentialityGroupSets = new List<HashSet<int>>();
            foreach (var group in Game.Configurations.Sushi.Rice.ProductIdGroupsEssentialForRiceCooking)
            {
                // Fresh sets are built on every call because IntersectWith below changes them in
                // place.
                essentialityGroupSets.Add(new HashSet<int>(group.EssentialIds));
            }
            var newIngredients = new HashSet<int>(container.parts.Select(x => x.stats.productID));
            newIngredients.UnionWith(container.virtualProductPartStats.Select(x => x.productID));
            foreach (var essentialIdSet in essentialityGroupSets)
            {
                essentialIdSet.IntersectWith(newIngredients);
                if (essentialIdSet.Count == 0)
                    return false;
            }

            return true;
        }
        
        public void CookRice()
        {
            if (SkillSystem.TryGetPerkUnlockedStatic(out RiceRenegade renegade))
            {
                // The perk value acts as a fraction of the default: 6 s with 0.25 cuts 1.5 s, so
                // cooking takes 4.5 s.
                var time = defaultCookDuration * renegade.RiceCookerTimeDecreasePercentage;
                var newDuration = defaultCookDuration - time;
                CookRice(newDuration);
            }
            else
            {
                CookRice(defaultCookDuration);
            }
        }

        private void CookRice(float duration)
        {
            // Throws rather than returning false, so callers check CanCookRice first.
            if (!CanCookRice())
                throw new InvalidOperationException("Can't cook rice because preconditions are not fulfilled.");
            
            StartCoroutine(CookRiceRoutine(duration));
        }

        private IEnumerator CookRiceRoutine(float duration)
        {
            CookRemainingTime = duration;
            // IsRunning is set before CookRiceBegan fires, so handlers already see the cooker as
            // busy.
            IsRunning = true;
            CookRiceBegan?.Invoke();

            // Waits for the nested timer coroutine before converting the ingredients.
            yield return StartCoroutine(CookTimerRoutine());

            IsRunning = false;

            // Must run before RiceCooked, because CurrentCookedRiceId reads the rice this creates.
            TransformIngredientsToCookedRice();
            RiceCooked?.Invoke(CurrentCookedRiceId, CurrentCookedRiceQuantity);
        }

        private IEnumerator CookTimerRoutine()
        {
            // Stops on the first frame the time reaches zero or below, so the remaining time can
            // end slightly negative.
            while (CookRemainingTime > 0)
            {
                CookRemainingTime -= Time.deltaTime;
                yield return null;
            }
        }

        private void TransformIngredientsToCookedRice()
        {
            var ingredients = GetCurrentIngredients();
            // If no configured composition matches the ingredients, the fallback composition is
            // used, so cooking always produces rice.
            var composition = IngredientCompositionHelpers.IdentifyComposition(Game.Configurations.Sushi.Rice.RiceCookingCompositions, ingredients);
            if (composition == null)
                composition = Game.Configurations.Sushi.Rice.RiceCookingCompositionFallback;

            var cookedRiceProduct = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(composition.ID);

            // The quantity comes from container.CurrentQuantityUnits, which is read here before
            // the container is cleared below.
            currentCookedRice = cookedRiceProduct.stats.CloneToPartStats(composition.ID,
                cookedRiceProduct.type,
                container.CurrentQuantityUnits);
            // There was some lag caused by goodnesses so we set some default ones
            currentCookedRice.temperature = 100;
            currentCookedRice.thermalGoodness.CreateArea(true);
            currentCookedRice.thermalGoodness.SetAverageValue(GoodnesType.ThermalBoiling, 100);
            container.Clear();
        }

        public ProductPartStats TakeCookedRice(float quantity)
        {
            // Asking for more than is left throws; with no cooked rice at all, this comparison
            // throws first.
            if (quantity > CurrentCookedRiceQuantity)
                throw new InvalidOperationException($"Can't subtract {quantity} " +
                    $"because its more than in rice cooker {CurrentCookedRiceQuantity}.");

            // Example: 1000 cooked, taking 250 gives 0.25; the clone gets that share and 750 stays
            // behind.
            float percentage = quantity / currentCookedRice.quantity;

            var takenRice = currentCookedRice.Clone(percentage);

            currentCookedRice.SubtractQuantity(quantity, true);
            
            CookedRiceSubtracted?.Invoke();

            // Leftovers smaller than one configured portion are dropped, so Emptied fires right
            // after CookedRiceSubtracted.
            if (currentCookedRice.quantity < Game.Configurations.Sushi.BlobProducts.RiceBlobSettings.PortionGramQuantity)
            {
                EmptyContent();
            }

            return takenRice;
        }

        /// <summary>
        /// Clears both the container and the cooked rice, then raises Emptied.
        /// </summary>
        public void EmptyContent()
        {
            container.Clear();
            currentCookedRice = null;
            Emptied?.Invoke();
        }

        public void OpenClose(bool open = true, Action onEnd = null)
        {
            // A call made while the lid animates is not dropped; it is handed to the coroutine
            // helper with the lid-animating predicate and runs OpenClose again with the same
            // arguments.
            if (machineVisuals.IsAnimatingLid)
            {
                Game.Coroutines.StartWaitForPredicate(() => machineVisuals.IsAnimatingLid, () =>
                {
                    OpenClose(open, onEnd);
                }, 0f);
                
                return;
            }
            
            if (open)
            {
                IsOpened = true;
                machineVisuals.TriggerOpenLid(onEnd);
            }
            else
            {
                // IsOpened is cleared only after the close animation finishes. The open branch
                // sets IsOpened before its animation starts.
                machineVisuals.TriggerCloseLid(() =>
                {
                    IsOpened = false;

                    onEnd?.Invoke();
                });
            }
        }
        
        /// <summary>
        /// Subscribes to container changes and registers with the kitchen object container;
        /// OnDestroy undoes both and deinitialises the visuals.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            if (container.IsNotNull())
            {
                container.IngredientsModified += ContainerOnIngredientsModified;
            }
            
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
            machineVisuals.Init(this);
        }

        /// <summary>
        /// Clicked always fires; after that, the click does nothing while cooking or when the
        /// player holds nothing.
        /// </summary>
        public override void OnLeftClick()
        {
            Clicked?.Invoke();
            IMovable currentMovable = Player.Me.ActiveMovable;
            if (IsRunning || !currentMovable.IsNotNull()) return;
            
            SushiOke currentOke = currentMovable as SushiOke;

            ContextObjectData destObjectData = GetComponent<ContextObjectData>();
            ContextObjectData srcObjectData = currentMovable.gameObject.GetComponent<ContextObjectData>();

            // Holding a SushiOke means taking cooked rice out; anything else means trying to put
            // products in.
            void TryTransferCookedRiceToOke()
            {
                if (HasCookedRice)
                {
                    LanleTix.Singleton<ContextStrategyController>.Me.Execute(
                        srcObjectData,
                        destObjectData);
                }
            }
            
            void TryTransferProductsToRiceCooker()
            {
                if (!CanAddAnything())
                {
                    return;
                }
                
                // A generic held container that is not a sushi rice container, that can hold
                // movables and has no part fitting the free capacity, is ignored.
                if (currentMovable is Container container &&
                    srcObjectData.Type != ContextObjectsTypes.SushiRiceContainer &&
                    !container.Parts.Any(CanAddProduct) && container.CanContainMovables)
                {
                    return;
                }
                
                LanleTix.Singleton<ContextStrategyController>.Me.Execute(
                    srcObjectData,
                    destObjectData);
            }

            if (currentOke != null)
            {
                TryTransferCookedRiceToOke();
            }
            else
            {
                TryTransferProductsToRiceCooker();
            }
        }

        /// <summary>
        /// Nested so it can read the private cooked rice and call ApplySave.
        /// </summary>
        private class RiceCookerSaveData : WorkStandSave
        {
            public bool isRunning;
            public float timer;
            public ProductPartStats cookedRice;

            public override WorkStandSave Set(WorkStand stand)
            {
                base.Set(stand);

                RiceCooker cooker = (RiceCooker)stand;
                isRunning = cooker.IsRunning;
                timer = cooker.CookRemainingTime;
                cookedRice = cooker.currentCookedRice;
                return this;
            }

            public override void AfterLoad()
            {
                base.AfterLoad();
                
                // The cooker is found again by the saved stand id; if that fails, an error is
                // logged and nothing is applied.
                RiceCooker cooker = Game.KitchenServices.Stands.GetWorkStand(id) as RiceCooker;
                
                if (cooker.IsNotNull())
                {
                    cooker.ApplySave(this);
                }
                else
                {
                    Debug.LogError(string.Format("Failed to load {0} of id {1}.", "RiceCooker", id));
                }
            }
        }

        public override ISavePack SaveYourself()
        {
            return new RiceCookerSaveData().Set(this);
        }

        public bool CanAddProduct(ProductPart productPart)
        {
            // Example: capacity 2000 with 1500 inside lets a part of up to 500 in.
            return productPart.Quantity <= container.QuantityCanTake;
        }
        
        public bool CanAddAnything()
        {
            // Products can go in only while idle, with no cooked rice waiting and room left.
            return !IsRunning && !HasCookedRice && !IsFull;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            if (container.IsNotNull())
            {
                container.IngredientsModified -= ContainerOnIngredientsModified;
            }

            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
            
            machineVisuals.Deinit();
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            base.OnHover(over, beforeClick, LookForRange);

            if (over)
            {
                shouldDisplayOnHover = true;
                // The hover display starts with no delay and is stopped by clearing
                // shouldDisplayOnHover.
                StartCoroutine(DisplayOnHover(0f));
            }
            else
            {
                shouldDisplayOnHover = false;
            }
        }

        protected override void sendInfoToHoverWindow()
        {
            // No hover window is shown while this stand is attached to the movable in hand.
            if (!IsAttachedToMovableInHand)
                GUIKitchen.Me.hoverWindow.Show(this);
        }
        
        private void ApplySave(RiceCookerSaveData saveData)
        {
            // Cooking restarts with the saved remaining time only if the restored container still
            // passes CanCookRice; otherwise the saved cooked rice, which may be null, is restored.
            if (saveData.isRunning && CanCookRice())
            {
                CookRice(saveData.timer);
            }
            else
            {
                currentCookedRice = saveData.cookedRice;
            }
        }

        private void ContainerOnIngredientsModified()
        {
            IngredientsChanged?.Invoke();
        }
    }
}
