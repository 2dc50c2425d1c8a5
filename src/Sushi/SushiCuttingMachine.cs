/*
 * Runs a timed cutting machine that collects the stats of product parts of a single cuttable kind,
 * then spawns sliced products into an attached, empty container. Parts arrive through the product
 * spawn point, which calls AddProduct. The placed part's game object is held until the lid closes
 * and is then destroyed; only its stats stay in the list. Cut checks the error flags and starts a
 * coroutine that counts WorkingRemainingTime down each frame, locks the container slot, spawns the
 * slices, clears the list and raises CuttingEnded. A nested save pack stores the state and
 * restarts the coroutine on load if cutting was in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Configuration;
using CS.GUI;
using JetBrains.Annotations;
using ProductsTransformation;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Sushi {
    public class SushiCuttingMachine : Clickable, ISaveable {
        #region Serialized fields

        [SerializeField] private string localizationId;

        [Header("[ Base Settings ]")]
        [SerializeField] private float cuttingSecondsTime = 5f;

        [SerializeField] private SushiCuttingMachineProductSpawnPoint cutterMachineProductSpawnPoint;
        [SerializeField] private LayerMask onTriggerEnterIgnoreLayers;

        [SerializeField]
        private SpawnPoint containerSpawnPoint;

        [SerializeField, UsedImplicitly] private PushButton emptyContentButton;
        [SerializeField, UsedImplicitly] private PushButton startActionButton;
        [SerializeField] private Sprite icon;

        [SerializeField] private SushiCuttingMachineVisuals visuals;

        #endregion

        #region Private fields

        //Container that need to have products in order to start cutting process
        //Has to be the same type
        private List<ProductPartStats> productPartStatsCollection = new List<ProductPartStats>();
        /// <summary>
        /// Game object of the last product part placed in the machine. It is destroyed when the lid
        /// closes or when the next part is added, because cutting needs only the stats.
        /// </summary>
        private GameObject productGameObjectScheduledForDestroy = null;

        #endregion

        #region Public properties

        public Container AttachedContainer => containerSpawnPoint.spawn as Container;

        public int CurrentProductID {
            // int.MinValue marks an empty machine. The first entry stands for all of them, because
            // CanAddProduct only admits the id that is already present.
            get { return IsEmpty ? int.MinValue : productPartStatsCollection.First().productID; }
        }

        public bool IsRunning { get; private set; } = false;
        public bool IsEmpty => productPartStatsCollection.Count == 0;

        public float CurrentProductGramsWeight {
            // Total quantity over all stored entries; an empty list gives 0.
            get { return productPartStatsCollection.Sum(x => x.quantity); }
        }

        public Sprite Icon => icon;
        public string LocalizationId => localizationId;

        public float WorkingRemainingTime { get; private set; }

        #endregion
        
        #region Public events

        public event Action CuttingStarted;
        public event Action CuttingEnded;
        public event Action Clicked;

        #endregion

        #region ISaveable

        public bool SaveInDefaultSave => false;

        public int SavePriority => 0;

        public ISavePack SaveYourself() {
            return new SushiCuttingMachineSave(this);
        }

        #endregion
        
        #region Clickable

        public override void OnLeftClick() {
            Clicked?.Invoke();
            
            // The click is forwarded to whichever spawn point fits the held object, so clicking
            // the machine body works like clicking the product slot or the container slot.
            if (Player.Me.ActiveMovable != null && CanInteractWith(Player.Me.ActiveMovable, out var spawnPoint)) {
                spawnPoint.OnLeftClick();
            }
        }

        #endregion

        public bool CanInteractWith(IMovable movable, out SpawnPoint spawnPoint) {
            spawnPoint = null;

            if (movable is ProductPart || movable is InfiniteProduct) {
                spawnPoint = cutterMachineProductSpawnPoint;
            } else if (movable is Container container) {
                // A container that holds parts goes to the product slot so its parts can be moved
                // in. An empty container goes to the container slot, where the sliced output will
                // land.
                spawnPoint = container.Parts.Any() ? cutterMachineProductSpawnPoint : containerSpawnPoint;
            }

            return spawnPoint != null;
        }

        #region MonoBehaviours

        [UsedImplicitly]
        public override void Awake() {
            base.Awake();

            // Registering with the object container is what lets the save pack find this machine
            // on load through GetObjects.
            Game.KitchenServices?.ObjectContainer?.RegisterObject<SushiCuttingMachine>(this);
            Game.SaveLoadManager.RegisterToSave(this);

            if (containerSpawnPoint != null) {
                containerSpawnPoint.MovableRegistered += HandleOnMovableRegistered;
                containerSpawnPoint.MovableUnregistered += HandleOnMovableUnregistered;
            }

            if (cutterMachineProductSpawnPoint != null) {
                cutterMachineProductSpawnPoint.Closed += OnLidClosed;
            }

            if (startActionButton != null) {
                // The start button uses CanCutStartButton as its click check, which also chooses a
                // cursor that reflects the blocking error.
                startActionButton.CanClick = CanCutStartButton;
            }
            
            visuals.Init();
        }

        private void Update() {
            // The hovered object is checked every frame. The empty-button hint returns early, so
            // only one hint is shown per frame.
            if (Game.KitchenServices.KitchenInput.CurrentHovered == emptyContentButton) {
                Game.Input.LeftClick.ShowUIHint("DLC_Sushi_emptyCuttingMachine");
                return;
            }

            if (Game.KitchenServices.KitchenInput.CurrentHovered == startActionButton) {
                Game.Input.LeftClick.ShowUIHint("DLC_Sushi_enableCuttingMachine");
            }
        }

        [UsedImplicitly]
        protected virtual void OnDestroy() {
            if (containerSpawnPoint != null) {
                containerSpawnPoint.MovableRegistered -= HandleOnMovableRegistered;
                containerSpawnPoint.MovableUnregistered -= HandleOnMovableUnregistered;
            }

            if (cutterMachineProductSpawnPoint != null) {
                cutterMachineProductSpawnPoint.Closed -= OnLidClosed;
            }

            Game.KitchenServices?.ObjectContainer?.UnRegisterObject<SushiCuttingMachine>(this);
            visuals.Deinit();
        }
        
        #endregion

        #region Cutting machine lid actions

        private void OnLidClosed() {
            DestroyScheduledProduct();
        }

        private void DestroyScheduledProduct() {
            Destroy(productGameObjectScheduledForDestroy);
            // Clearing the field stops AddProduct from destroying the same object a second time.
            productGameObjectScheduledForDestroy = null;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Only the sliced products configuration decides validity; the configuration data it
        /// returns is discarded here.
        /// </summary>
        public bool IsProductValidForCutting(int id) {
            return Game.Configurations.Sushi.SlicedProducts.IsProductValidForCutting(id, out _);
        }

        public bool CanAddProduct(ProductPart productPart) {
            return IsCorrectActiveMovable(productPart, out var _);
        }

        public bool IsCorrectActiveMovable(IMovable movable, out CuttingMachineProductAddResult result) {
            if (movable is ProductPart productPart) {
                // A part that has already been cut at least once (CutCount not zero) is rejected
                // whatever its id.
                if (productPart.Sliceable != null && productPart.Sliceable.CutCount != 0) {
                    result = CuttingMachineProductAddResult.ProductNotValid;
                    return false;
                }

                return CanAddProduct(productPart.ID, out result);
            } else if (movable is Container container) {
                return ContainerContainsCorrectProduct(container, out result);
            }

            result = CuttingMachineProductAddResult.Unknown;
            return false;
        }

        /// <summary>
        /// Checks every choppable part in the container. If the machine already holds a product,
        /// one matching part is enough. If the machine is empty, the parts must share exactly one
        /// id and that id must be cuttable. For example, ids 5,5,5 pass if 5 is cuttable, while
        /// 5,5,7 fail with ContainerProductNotValid.
        /// </summary>
        private bool ContainerContainsCorrectProduct(Container container, out CuttingMachineProductAddResult result) {
            int containerID = CurrentProductID;
            var partsThatCanBeChopped = container.GetPartsThatCanBeChopped();

            if (partsThatCanBeChopped.Count == 0) {
                result = CuttingMachineProductAddResult.ContainerEmpty;
                return false;
            }

            if (containerID != int.MinValue) {
                result = CuttingMachineProductAddResult.Ok;
                var cond = partsThatCanBeChopped.Any(element => CanAddProduct(element));
                if (!cond) {
                    result = CuttingMachineProductAddResult.ContainerDifferentProduct;
                }

                return cond;
            } else {
                var uniqueProducts = new HashSet<int>();
                partsThatCanBeChopped.ForEach(element => uniqueProducts.Add(element.ID));

                result = CuttingMachineProductAddResult.Ok;
                var cond = uniqueProducts.Count == 1 && uniqueProducts.Any(element => IsProductValidForCutting(element));
                if (!cond) {
                    result = CuttingMachineProductAddResult.ContainerProductNotValid;
                }

                return cond;
            }
        }

        /// <summary>
        /// The configuration check comes first, so an unknown id fails with ProductNotValid before
        /// it is compared with the current contents.
        /// </summary>
        private bool CanAddProduct(int productId, out CuttingMachineProductAddResult result) {
            if (!IsProductValidForCutting(productId)) {
                result = CuttingMachineProductAddResult.ProductNotValid;
                return false;
            }

            if (CurrentProductID == int.MinValue) {
                result = CuttingMachineProductAddResult.Ok;
                return true;
            }

            // Once the machine has contents, only the same id may be added; a mismatch adds the
            // DifferentProduct flag to the result.
            var cond = CurrentProductID == productId;
            result = CuttingMachineProductAddResult.Ok;
            if (!cond) {
                result |= CuttingMachineProductAddResult.DifferentProduct;
            }

            return cond;
        }

        /// <summary>
        /// Only the stats are kept; the part's own object waits in the scheduled slot. Any object
        /// already scheduled is destroyed first, so at most one placed part object stays alive. For
        /// a rejected part, the objects in its NullParentWhenInHand list are destroyed instead.
        /// </summary>
        public void AddProduct(ProductPart productPart) {
            if (CanAddProduct(productPart)) {
                productPartStatsCollection.Add(productPart.stats);

                if (productGameObjectScheduledForDestroy != null) {
                    DestroyScheduledProduct();
                }

                productGameObjectScheduledForDestroy = productPart.gameObject;
            } else {
                productPart.NullParentWhenInHand.ForEach(element => Destroy(element.gameObject));
            }
        }

        private bool CanCut() {
            return CanCut(out _);
        }

        /// <summary>
        /// Every failing condition is OR-ed into the flags, so several can be reported together.
        /// For example, an idle, empty machine with no container yields Empty | NoContainer.
        /// Cutting requires the machine to be idle, at least one stored entry, and an attached
        /// container with no parts.
        /// </summary>
        private bool CanCut(out CuttingMachineError error) {
            error = CuttingMachineError.None;

            error |= IsRunning ? CuttingMachineError.Working : 0;
            error |= productPartStatsCollection.Count < 1 ? CuttingMachineError.Empty : 0;
            error |= AttachedContainer == null ? CuttingMachineError.NoContainer : 0;
            error |= (AttachedContainer != null && AttachedContainer.Parts.Count > 0)
                ? CuttingMachineError.ContainerNotEmpty
                : 0;
            return error == CuttingMachineError.None;
        }

        public bool CanCutStartButton(out CustomCursor canCut, out CustomCursor cantCut) {
            return CanCutStartButton(out canCut, out cantCut, out _);
        }

        public bool CanCutStartButton(out CustomCursor canCut, out CustomCursor cantCut,
            out CuttingMachineError error) {
            bool can = CanCut(out error);
            canCut = CustomCursor.SwitchButton;
            cantCut = SushiPresentationUtils.GetCustomCursorForCuttingMachineError(error);

            return can;
        }

        /// <summary>
        /// CanCut is checked again here, so calling Cut while the machine is running, empty, or
        /// lacking an empty container does nothing.
        /// </summary>
        public void Cut() {
            if (!CanCut()) {
                return;
            }

            float toCut = cuttingSecondsTime;

            // The unlocked instant machines perk halves the time; the default 5 seconds becomes
            // 2.5.
            if (SkillSystem.TryGetPerkStatic<Pizza.InstantMachinesPizzaPerk>(out var perk)) {
                if (perk.IsUnlock) {
                    toCut /= 2f;
                }
            }

            StartCoroutine(CuttingRoutine(toCut));
        }

        /// <summary>
        /// Clearing is refused while the machine runs, because SpawnProducts still reads the list
        /// at the end of the routine.
        /// </summary>
        public void EmptyContent() {
            if (IsRunning) {
                return;
            }

            productPartStatsCollection.Clear();
        }

        #endregion
        
        #region Cutting routine

        /// <summary>
        /// The duration is a parameter so that loading can resume from the saved remaining time
        /// rather than the full cutting time.
        /// </summary>
        private IEnumerator CuttingRoutine(float cuttingTime) {
            IsRunning = true;
            WorkingRemainingTime = cuttingTime;

            CuttingStarted?.Invoke();
            UpdateElementsByActiveState(true);

            // The timer drops by frame time and is clamped at 0, so the loop ends on the frame it
            // reaches zero. A start value of zero or less skips the loop and spawns at once.
            while (WorkingRemainingTime > 0f) {
                UpdateActionRemainingTime();
                yield return null;
            }

            SpawnProducts();

            IsRunning = false;
            UpdateElementsByActiveState(false);
            // This call must come after IsRunning is cleared, because EmptyContent does nothing
            // while the machine is running.
            EmptyContent();
            CuttingEnded?.Invoke();
        }

        /// <summary>
        /// Each stored entry is looked up in the configuration again; entries whose id is not valid
        /// there spawn nothing.
        /// </summary>
        private void SpawnProducts() {
            foreach (var productPartStats in productPartStatsCollection) {
                var sourceProductID = productPartStats.productID;

                if (Game.Configurations.Sushi.SlicedProducts.IsProductValidForCutting(sourceProductID,
                    out var data)) {
                    SpawnProducts(productPartStats, data.GramsWeight, data.SlicedProductID);
                }
            }
        }

        private void SpawnProducts(ProductPartStats productPartStats, float singleInstanceQuantity, int targetProductId) {
            // The slice count is the entry's quantity divided by one slice's grams weight, rounded
            // down. For example, 230 with a slice weight of 50 gives 4 slices, and the remaining
            // 30 is dropped.
            int instances = Mathf.FloorToInt(productPartStats.quantity / singleInstanceQuantity);

            for (int i = 0; i < instances; i++) {
                ProductTransformator.TryCreateObject(ProductsTransformation.ObjectType.Product, targetProductId,
                    AttachedContainer.MainSpawnPoint, (cliclabke) => {
                        var spawnedProductPart = cliclabke.GetComponent<ProductPart>();
                        productPartStats.CopyThermalData(spawnedProductPart.stats);
                        
                        spawnedProductPart.TriggerBlendTextures();
                        AttachedContainer.ContainsTrigger.Attach(spawnedProductPart.PhysicsController,
                            spawnedProductPart.GetComponent<MovableBackup>());
                    });
            }
        }

        /// <summary>
        /// While cutting, the container slot is locked and the container's rigidbody ignores
        /// collisions; the routine undoes both when it ends.
        /// </summary>
        private void UpdateElementsByActiveState(bool active) {
            containerSpawnPoint.IsLocked = active;
            if (AttachedContainer != null) {
                AttachedContainer.PhysicsController.MoveRigidbody.detectCollisions = !active;
            }
        }

        private void UpdateActionRemainingTime() {
            WorkingRemainingTime = Mathf.Max(WorkingRemainingTime - Time.deltaTime, 0f);
        }

        #endregion

        #region Spawn point callbacks

        private void HandleOnMovableUnregistered(IMovable obj) {
            containerSpawnPoint.gameObject.SetActive(true);
        }

        /// <summary>
        /// The container slot object is hidden while a container occupies it and shown again when
        /// that container is removed.
        /// </summary>
        private void HandleOnMovableRegistered(IMovable obj) {
            containerSpawnPoint.gameObject.SetActive(false);
        }

        #endregion

        #region Hover window

        /// <summary>
        /// Hovering in sets shouldDisplayOnHover and starts the base display coroutine; hovering
        /// out clears the flag.
        /// </summary>
        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true) {
            base.OnHover(over, beforeClick, LookForRange);
            if (over) {
                shouldDisplayOnHover = true;
                StartCoroutine(base.DisplayOnHover());
            } else {
                shouldDisplayOnHover = false;
            }
        }

        /// <summary>
        /// The hover window is not shown while the machine is attached to the object in the
        /// player's hand.
        /// </summary>
        protected override void sendInfoToHoverWindow() {
            if (!IsAttachedToMovableInHand) {
                GUIKitchen.Me.hoverWindow.Show(this);
            }
        }

        #endregion

        #region Save data

        /// <summary>
        /// Stores the running flag, the remaining time and the part stats; binary data is not used,
        /// since BinaryData returns false with no data.
        /// </summary>
        [Serializable]
        private class SushiCuttingMachineSave : ISavePack {
            public bool isRunning;
            public float actionRemainingTime;
            public List<ProductPartStats> productPartStats;

            public void AfterLoad() {
                if (Game.KitchenServices?.ObjectContainer == null) {
                    return;
                }

                // Only the first machine found receives the loaded data.
                var cutter = Game.KitchenServices.ObjectContainer.GetObjects<SushiCuttingMachine>(true).FirstOrDefault();
                if (cutter != null) {
                    cutter.IsRunning = this.isRunning;
                    cutter.WorkingRemainingTime = actionRemainingTime;

                    cutter.productPartStatsCollection = this.productPartStats;

                    // A machine saved mid-cut restarts the routine with the saved remaining time,
                    // so it finishes the rest of the countdown and raises CuttingStarted again.
                    if (cutter.IsRunning) {
                        cutter.StartCoroutine(cutter.CuttingRoutine(cutter.WorkingRemainingTime));
                    }
                }
            }

            public SushiCuttingMachineSave() {
            }

            public SushiCuttingMachineSave(SushiCuttingMachine cutter) {
                isRunning = cutter.IsRunning;
                actionRemainingTime = cutter.WorkingRemainingTime;
                productPartStats = cutter.productPartStatsCollection;
            }

            public bool BinaryData(out int id, out byte[] data) {
                data = null;
                id = int.MinValue;
                return false;
            }

            public void DeserializeBinary(Dictionary<int, byte[]> data) {
            }

            public void BeforeSave() {
            }
        }

        #endregion
    }
}
