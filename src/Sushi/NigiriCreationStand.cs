/*
 * Runs the nigiri making stand. A left click with empty hands locks the player and then starts a
 * LanleTix FSM that drives the interaction, and Update ticks that machine. Holding a movable
 * passes the click to the base WorkStand. The machine's first state depends on the stand's slots
 * and on the rice in the area. Its exit callback reverses every lock and input change made on
 * entry. Each slot can also show a hologram clickable that is switched on or off by its spawn
 * point.
 */
using System;
using System.Collections.Generic;
using Baking.GUI.PhoneUI;
using CS.GUI;
using Sushi.NigiriCreation;
using Spawnpoints;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    /// <summary>
    /// Pairs one slot spawn point with the clickable shown as its hologram. The stand searches its
    /// list by slot, and Find returns the first entry whose slot matches.
    /// </summary>
    [Serializable]
    public class NigiriCreationSlotHologramData
    {
        [SerializeField] private SpawnPoint slot;
        [SerializeField] private Clickable hologramObject;

        public SpawnPoint Slot => slot;
        public Clickable HologramObject => hologramObject;
    }

    public class NigiriCreationStand : WorkStand, ISlotSpawnPointManagerOwner, ISlot
    {
        public const string CREATE_NIGIRI_LOC_ID = "create_nigiri";
        public const string ATTACH_PRODUCT_LOC_ID = "nigiri_attach_product";
        public const string SHAPE_NIGIRI_LOC_ID = "shape_nigiri";
        public const string DECORATE_WITH_THIS_LOC_ID = "decorate_with_this";
        public const string EXIT_STAND_LOC_ID = "pizza_exit_decorate";
        public const string CANCEL_DECORATING_LOC_ID = "cancel_decorating";
        public const string ADD_WASABI_LOC_ID = "DLC_Sushi_nigiriAddWasabi";

        /// <summary>
        /// ProductPlacedOnNigiri is raised only through NotifyProductPlacedOnNigiri.
        /// IsRunningChanged reports true when decoration starts and false when it ends.
        /// </summary>
        public event Action<Nigiri> ProductPlacedOnNigiri;
        public event Action<bool> IsRunningChanged;
        public event Action Clicked;

        [Header("NigiriCreationStand")]
        [SerializeField] private SlotSpawnPointManager slotSpawnPointManager;
        [SerializeField] private NigiriStandInteractionComponent interactionComponent;
        [SerializeField] private RollingMatProductsProvider areaProductsProvider;
        [SerializeField] private List<Product> spawners;
        [SerializeField] private List<NigiriCreationSlotHologramData> slotHolograms;

        public SlotSpawnPointManager SlotSpawnPointManager => slotSpawnPointManager;
        public NigiriStandInteractionComponent InteractionComponent => interactionComponent;
        /// <summary>
        /// This is non-null only while decoration runs: OnMoveLock sets it and ExitDecoration
        /// clears it. Update and TryExitDecoration use null-conditional calls, so they do nothing
        /// at other times.
        /// </summary>
        public LanleTix.FSM InteractionStateMachine { get; private set; }

        /// <summary>
        /// Enables the hologram object first and then turns on its outline.
        /// DeactivateHologramForSlot does the same steps in reverse order.
        /// </summary>
        public void ActivateHologramForSlot(SpawnPoint slot)
        {
            var hologramData = slotHolograms.Find(x => x.Slot == slot);
            hologramData.HologramObject.gameObject.SetActive(true);
            hologramData.HologramObject.ShowOutline(true);
        }

        public void DeactivateHologramForSlot(SpawnPoint slot)
        {
            var hologramData = slotHolograms.Find(x => x.Slot == slot);
            hologramData.HologramObject.ShowOutline(false);
            hologramData.HologramObject.gameObject.SetActive(false);
        }

        public override void Awake()
        {
            base.Awake();
            Game.KitchenServices.ObjectContainer.RegisterObject(this);
        }
        
        /// <summary>
        /// Releases the phone lock in case the stand is destroyed during decoration.
        /// PhoneController.Me is checked for null first, so teardown does not throw when no phone
        /// controller exists.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (PhoneController.Me != null)
            {
                PhoneController.Me.UnlockOpeningPhone(this);
            }
            Game.KitchenServices.ObjectContainer.UnRegisterObject<NigiriCreationStand>(this);
        }

        /// <summary>
        /// Clicked fires on every left click, before the code decides whether to enter decoration
        /// or pass a held movable to the base class.
        /// </summary>
        public override void OnLeftClick()
        {
            Clicked?.Invoke();
            if (Player.Me.ActiveMovable == null)
            {
                EnterDecoration();
            }
            else
            {
                base.OnLeftClick();
            }
        }

        protected override void sendInfoToHoverWindow()
        {
            GUIKitchen.Me.hoverWindow.Show(this);
        }

        /// <summary>
        /// Each hover-in sets shouldDisplayOnHover and starts DisplayOnHover with no delay.
        /// Hover-out only clears the flag and does not stop a running coroutine.
        /// </summary>
        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            ShowOutline(over, beforeClick);
            slotSpawnPointManager.OnOwnerHovered();
            if (over)
            {
                shouldDisplayOnHover = true;
                StartCoroutine(DisplayOnHover(0.0f));
            }
            else
            {
                shouldDisplayOnHover = false;
            }
        }

        public override void Update()
        {
            base.Update();
            InteractionStateMachine?.Tick();
        }

        private void EnterDecoration()
        {
            // Setup waits until the player lock calls back after 0.7 seconds, so decoration starts
            // only once the move lock completes.
            Lock(OnMoveLock, 0.700f);

            // Blocks the phone, clicks and crosshair before activating the interaction component.
            // ExitDecoration undoes each of these steps.
            void OnMoveLock()
            {
                PhoneController.Me.LockOpeningPhone(this);
                Game.KitchenServices.KitchenInput.DisableClick();
                GUIKitchen.Me.crosshairHider.AddShouldHidePredicate(ShouldHideCrosshairPredicate);

                interactionComponent.Activate();
                // The machine must be assigned before GetInitialState runs, because each state is
                // constructed with InteractionStateMachine. ExitDecoration is passed in so it runs
                // when the machine exits.
                InteractionStateMachine = new FSM(ExitDecoration);
                InteractionStateMachine.Initialize(GetInitialState(GetContext()));
                IsRunningChanged?.Invoke(true);
            }
        }

        /// <summary>
        /// Runs as the FSM's exit callback, for example after TryExitDecoration calls Exit. The
        /// assert requires decoration to be running.
        /// </summary>
        private void ExitDecoration()
        {
            Utils.Assert(InteractionStateMachine != null);
            PhoneController.Me.UnlockOpeningPhone(this);
            GUIKitchen.Me.hoverWindow.HideImmediate();
            interactionComponent.Deactivate();
            InteractionStateMachine = null;
            IsRunningChanged?.Invoke(false);
            // The player is locked for the same 0.7 seconds used on entry, but with no callback.
            Player.Me.Lock(null, 0.700f);
            Game.KitchenServices.KitchenInput.RestoreClick(true);
            // Removal works only when the same method is passed as was added, which is why the
            // predicate is a named method.
            GUIKitchen.Me.crosshairHider.RemoveShouldHidePredicate(ShouldHideCrosshairPredicate);
        }

        public void TryExitDecoration()
        {
            InteractionStateMachine?.Exit();
        }

        /// <summary>
        /// Always returns true, so the crosshair stays hidden for as long as the predicate is
        /// registered, which is the whole decoration.
        /// </summary>
        private bool ShouldHideCrosshairPredicate()
        {
            return true;
        }

        /// <summary>
        /// Products must be collected before AllAvailableProductParts is read, so the context
        /// reflects what is in the area right now. The spawner list is added as a second product
        /// source.
        /// </summary>
        private CreationStateContext GetContext()
        {
            areaProductsProvider.CollectAvailableProducts();
            return new CreationStateContext(this,
                new ProductProviderCollection(areaProductsProvider.AllAvailableProductParts, spawners));
        }

        /// <summary>
        /// The first state is chosen by priority. A filled slot leads to shaping. Otherwise, a rice
        /// blob large enough for one nigiri leads to creating. If neither applies, the empty state
        /// is used.
        /// </summary>
        private FSM.State GetInitialState(CreationStateContext context)
        {
            if (slotSpawnPointManager.GetFirstFilledSpawnPoint() != null)
            {
                return new NigiriShapingState(InteractionStateMachine, context);
            }

            if (NigiriStandHelpers.TryGetBestQualityRiceBlobForToCreateNigiri(context.Products,
                out BlobProductPart blob))
            {
                return new NigiriCreateState(InteractionStateMachine, context, blob);
            }

            return new NigiriEmptyState(InteractionStateMachine, context);
        }

        /// <summary>
        /// Passes the movable to the slot manager, which picks the slot to use.
        /// </summary>
        public void TryMoveToSlot(IMovable movable, bool setKinematic)
        {
            slotSpawnPointManager.TryMoveMovableToSlot(movable);
        }

        /// <summary>
        /// Raises ProductPlacedOnNigiri for any listeners and does nothing when there are none.
        /// </summary>
        public void NotifyProductPlacedOnNigiri(Nigiri nigiri)
        {
            ProductPlacedOnNigiri?.Invoke(nigiri);
        }
    }
}
