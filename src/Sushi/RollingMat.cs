/*
 * A rolling-mat stand that routes a left click by what the player holds: nori goes into the
 * matching content slot, a maki goes onto the spawn point, a knife starts the cut context on
 * placed maki, and empty hands enter decoration mode. Each frame, Update shows placement hints and
 * lets the special-action key empty the active content into a picked-up squashed maki or a nori
 * sheet. Decoration mode locks the player, disables clicks, hides the crosshair and activates the
 * running logic, and ExitDecoration reverses these steps. When a maki is cut, the two halves are
 * registered on the spawn point in left-to-right order and spread apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Baking.GUI.PhoneUI;
using CS.GUI;
using JetBrains.Annotations;
using UnityEngine;
using LanleTix;

namespace Sushi {
    public class RollingMat : Stand {
        /// <summary>
        /// Passed with the special-action key in TryEmptyContent as the prompt text ids for the two
        /// ways of emptying the mat.
        /// </summary>
        private const string EMPTY_TO_SQUASHED_MAKI_LOC_ID = "DLC_Sushi_emptyToSquashedMaki";
        private const string EMPTY_TO_NORI_PICKUP_LOC_ID = "tut_pickup";
        
        public event Action MakiRolled;
        public event Action Clicked;
        public event Action<bool> IsRunningChanged;

        /// <summary>
        /// TryEnterDecoration and ExitDecoration turn this on and off through runningLogic.
        /// </summary>
        public bool IsRunning => runningLogic.IsActive;
        
        public RollingMatProductsProvider ProductsProvider => productsProvider;
        public RollingMatRunningLogic RunningLogic => runningLogic;
        public Transform NoriSpreadingToolDefaultSetup => noriSpreadingToolDefaultSetup;
        public MakiStandSpawnPoint MakiSpawnPoint => spawnPoint;
        public NoriRiceSpreadingTool RiceSpreadingTool => riceSpreadingTool;

        [SerializeField] private string localizationID;
        [SerializeField] private List<RollingMatContent> rollingMatContents;
        [SerializeField] private Transform noriSpreadingToolDefaultSetup;
        [SerializeField] private Transform cameraMovePoint;
        [SerializeField] private MakiStandSpawnPoint spawnPoint;
        [SerializeField] private SushiProductPlacementHologram placementHologram;
        [SerializeField] private RollingMatProductsProvider productsProvider;
        [SerializeField] private RollingMatRunningLogic runningLogic;
        [SerializeField] private NoriRiceSpreadingTool riceSpreadingTool;
        
        private RolledMakiVisuals currentMakiVisuals;
        
        /// <summary>
        /// Anything registered on the spawn point becomes sliceable and anything unregistered stops
        /// being sliceable; OnDestroy removes these handlers again.
        /// </summary>
        public override void Awake() {
            base.Awake();
            spawnPoint.MovableRegistered += EnableMakiSlicing;
            spawnPoint.MovableUnregistered += DisableMakiSlicing;
            
            Game.KitchenServices.ObjectContainer.RegisterObject<RollingMat>(this);
        }

        private void OnDestroy() {
            spawnPoint.MovableRegistered -= EnableMakiSlicing;
            spawnPoint.MovableUnregistered -= DisableMakiSlicing;

            // Releases the phone lock taken in TryEnterDecoration, and checks PhoneController.Me
            // for null first, which ExitDecoration does not.
            var globalPhoneController = PhoneController.Me;
            if (globalPhoneController != null) {
                globalPhoneController.UnlockOpeningPhone(this);
            }
            
            Game.KitchenServices.ObjectContainer.UnRegisterObject<RollingMat>(this);
        }
        
        public override void OnLeftClick() {
            Clicked?.Invoke();
            var matContextObjectData = gameObject.GetComponent<ContextObjectData>();
            // A held part comes first. A maki goes onto the spawn point only while no nori content
            // is active; any other part falls through to TryPlaceNori, which does nothing unless
            // the part's id maps to a content.
            if (Player.Me.ActivePart != null) {
                if (!HasActiveContent()) {
                    if (Player.Me.ActiveMovable is Maki maki) {
                        ActionsManager.Me.Move(maki, spawnPoint, () => {
                            // Registration and reparenting happen in the callback passed to Move,
                            // so EnableMakiSlicing runs from there.
                            spawnPoint.RegisterMovable(maki, false);
                            maki.gameObject.transform.SetParent(spawnPoint.transform);
                        });
                        return;
                    }
                }
                TryPlaceNori();
                return;
            }
            if (Player.Me.ActiveMovable != null) {
                // Only a knife acts, and only when a maki lies on the spawn point; any other held
                // movable still returns, so it never starts decoration.
                if (CanBeCut() && Player.Me.ActiveMovable is KnifeBetter) {
                    SetCameraPosition();
                    var playerMovableContextTrigger = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
                    ContextStrategyController.Me.Execute(playerMovableContextTrigger, matContextObjectData);
                }
                return;
            }
            TryEnterDecoration();
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true) {
            base.OnHover(over, beforeClick, true);
            if (over) {
                shouldDisplayOnHover = true;
                StartCoroutine(DisplayOnHover(0));
            } else
                shouldDisplayOnHover = false;
        }
        
        /// <summary>
        /// Both checks run every frame, and each returns early unless the mat is hovered.
        /// </summary>
        protected virtual void Update() {
            TryEmptyContent();
            TryPutDown();
        }

        /// <summary>
        /// Only shows hints. The nori hint appears under the same conditions TryPlaceNori checks:
        /// no active content, an empty spawn point and a held id that maps to a content.
        /// </summary>
        private void TryPutDown() {
            if (!IsHovered) {
                return;
            }
            
            if (Player.Me.ActiveMovable.IsNull()) {
                return;
            }
            
            if (HasActiveContent()) {
                return;
            }

            if (Player.Me.ActiveMovable is Maki) {
                Game.Input.LeftClick.ShowUIHint("tut_put");
            }

            if (HasActiveContent()) {
                return;
            }

            if (ContainsAnyRegisteredMovables()) {
                return;
            }
            
            if (GetContentForProduct(Player.Me.ActiveMovable.AssetId) != null) {
                Game.Input.LeftClick.ShowUIHint("tut_put");
                return;
            }
        }

        /// <summary>
        /// Acts only while unlocked, hovered, with a content active and nothing in hand.
        /// </summary>
        private void TryEmptyContent() {
            if (this.IsLocked) {
                return;
            }
            
            var activeContent = GetActiveContent();
            if (!IsHovered || activeContent == null || Player.Me.ActiveMovable.IsNotNull()) {
                return;
            }

            var specialActionKey = Game.Input.SpecialAction;
            // Whether rice is present picks the branch: with rice the content becomes a squashed
            // maki, without rice only the nori sheet is handed back.
            if (activeContent.RiceHolder.HasAnyRice && specialActionKey.GetButtonDown(true, EMPTY_TO_SQUASHED_MAKI_LOC_ID)) {
                EmptyToSquashedMakiPickup();
                return;
            }

            if (!activeContent.RiceHolder.HasAnyRice && specialActionKey.GetButtonDown(true, EMPTY_TO_NORI_PICKUP_LOC_ID)) {
                EmptyToNoriPickup();
                return;
            }
        }

        private void EmptyToSquashedMakiPickup() {
            RollingMatContent activeContent = GetActiveContent();
            // The dummy is spawned at the nori point and picked up before its rice stats are
            // copied from the first rice entry; Clear has to run last because it empties the rice
            // list that First() reads.
            var squashedMaki = Game.KitchenServices.ObjectsFactory.CreateDummy(6803, activeContent.NoriTargetSpawnPoint.transform.position, Quaternion.identity, false) as SquashedMaki;
            ActionsManager.Me.Pick(squashedMaki, null);
            squashedMaki.SetRicePartStats(activeContent.RiceHolder.AddedRiceCollection.First().ProductPartStats);
            activeContent.Clear();
        }

        private void EmptyToNoriPickup() {
            RollingMatContent activeContent = GetActiveContent();
            var noriToSpawn = activeContent.GetNoriId();
            var noriSpawnPointTransform = activeContent.NoriTargetSpawnPoint.transform;
            // The spawned part is picked up in the spawn callback, and the content is cleared
            // after the request.
            var noriProduct = SpawnPointThatSpawnsProductPart.RequestSpawn(noriToSpawn, noriSpawnPointTransform, part => ActionsManager.Me.Pick(part, null));
            noriProduct.UseSelfTransformSetup = true;
            activeContent.Clear();
        }

        /// <summary>
        /// TryPlaceNori refuses new nori while any content has nori set, so on that path at most
        /// one content is active and Find returns it.
        /// </summary>
        public bool HasActiveContent() {
            return rollingMatContents.Exists(x => x.HasNoriSet);
        }
        
        public RollingMatContent GetActiveContent() {
            return rollingMatContents.Find(x => x.HasNoriSet);
        }

        public void NotifyContentRolled() {
            MakiRolled?.Invoke();
        }

        /// <summary>
        /// Fewer than two pieces means nothing was split, and the assertion expects exactly two.
        /// The cut leaves a null entry in the list; it is removed and both halves are inserted at
        /// its index, the right one first, so the left one ends up before it. With [A, null, C] the
        /// null index is 1, giving [A, C], then [A, R, C], then [A, L, R, C].
        /// </summary>
        public void AssignCutMakiProducts(List<ProductPart> justCreated) {
            if (justCreated.Count <= 1) {
                return;
            }
            
            Utils.Assert(justCreated.Count == 2);
            // Finds the index of the first null entry in the list.
            var indexOfLastNotNullMovable = spawnPoint.Movables.FindIndex(Extensions.IsNull);
            Utils.Assert(indexOfLastNotNullMovable != Utils.UNASIGNED);
            spawnPoint.spawn = null;
            spawnPoint.Movables.RemoveAt(indexOfLastNotNullMovable);
            var leftEdge = spawnPoint.WorldSpaceLeftEdgePosition;
            var justCreatedLeftDistance = Vector3.Distance(leftEdge, justCreated[0].transform.position);
            var justCreatedRightDistance = Vector3.Distance(leftEdge, justCreated[1].transform.position);
            // The half nearer the spawn point's left edge is taken as the left one.
            var justCreatedLeftRightSortedIndexes = justCreatedLeftDistance < justCreatedRightDistance
                ? new[] { 0, 1 }
                : new[] { 1, 0 };

            spawnPoint.IndexToInsertMovable = indexOfLastNotNullMovable;
            spawnPoint.RegisterMovable(justCreated[justCreatedLeftRightSortedIndexes[1]], false);
            spawnPoint.IndexToInsertMovable = indexOfLastNotNullMovable;
            spawnPoint.RegisterMovable(justCreated[justCreatedLeftRightSortedIndexes[0]], false);
            // Resets the insert index so later registrations use index 0.
            spawnPoint.IndexToInsertMovable = 0;
            
            RepositionMovables(indexOfLastNotNullMovable);
            
            foreach (var movable in spawnPoint.Movables) {
                ((ProductPart)movable).sliceEnabled = true; //a new cut pieces should be sliceable as well
            }
        }

        /// <summary>
        /// Entries up to and including the given index move toward the mat's left and the rest move
        /// right, each by half a spacing. With MakiSpacing 0.2, each moves 0.1, so the gap at the
        /// cut widens by 0.2.
        /// </summary>
        private void RepositionMovables(int lastIndexBeforeTheCut) {
            for (int i = 0; i < spawnPoint.Movables.Count; i++) {
                var movableTransform = spawnPoint.Movables[i].gameObject.transform;
                var direction = i <= lastIndexBeforeTheCut ? -1 : 1;
                var placementOffsetDistance = spawnPoint.MakiSpacing * 0.5f;
                var offset = transform.right * (direction * placementOffsetDistance);
                movableTransform.Translate(offset, Space.World);
            }
        }
        
        /// <summary>
        /// The hover window is shown only while the mat is not attached to the movable in hand.
        /// </summary>
        protected override void sendInfoToHoverWindow() {
            if (!IsAttachedToMovableInHand)
                GUIKitchen.Me.hoverWindow.Show(this);
        }

        void EnableMakiSlicing(IMovable movable) {
            movable.gameObject.GetComponent<ProductPart>().sliceEnabled = true;
        }

        void DisableMakiSlicing(IMovable movable) {
            movable.gameObject.GetComponent<ProductPart>().sliceEnabled = false;
        }
        
        /// <summary>
        /// Parts already placed in the slots are ignored, so the provider offers only nearby parts
        /// not yet on the mat; the provider is refreshed before Lock.
        /// </summary>
        private void TryEnterDecoration() {
            var activeContent = GetActiveContent();
            if (activeContent == null) {
                return;
            }
            
            IEnumerable<ProductPart> allPartsOnMat = activeContent.ProductSlots.SelectMany(x => x.GetPlacedParts());
            productsProvider.SetIgnoredProductParts(allPartsOnMat);
            productsProvider.CollectAvailableProducts();
            
            SetCameraPosition();
            // The input, crosshair and running-logic setup runs in the callback passed to Lock.
            Lock(() => {
                PhoneController.Me.LockOpeningPhone(this);
                
                Game.KitchenServices.KitchenInput.DisableClick();
                GUIKitchen.Me.crosshairHider.AddShouldHidePredicate(ShouldHideCrosshairPredicate);
                runningLogic.Activate();
                IsRunningChanged?.Invoke(true);
            });
        }

        /// <summary>
        /// Asserts decoration is running; TryExitDecoration is the form that first checks. Pending
        /// interactions are force-completed before runningLogic is deactivated.
        /// </summary>
        public void ExitDecoration() {
            Utils.Assert(IsRunning);
            PhoneController.Me.UnlockOpeningPhone(this);

            GUIKitchen.Me.hoverWindow.HideImmediate();
            runningLogic.InteractionsSystem.ForceComplete();
            placementHologram.UpdateHologramVisibility(false);
            
            runningLogic.Deactivate();
            
            IsRunningChanged?.Invoke(false);
            
            Player.Me.Lock(onLockEnd: null);
            Game.KitchenServices.KitchenInput.RestoreClick();
            GUIKitchen.Me.crosshairHider.RemoveShouldHidePredicate(ShouldHideCrosshairPredicate);
        }

        public void TryExitDecoration() {
            if (IsRunning) {
                ExitDecoration();
            }
        }
        
        /// <summary>
        /// Always true, so the crosshair stays hidden for as long as this predicate is registered,
        /// which is during decoration.
        /// </summary>
        private bool ShouldHideCrosshairPredicate() => true;
        
        private void SetCameraPosition() {
            CameraPoint.position = cameraMovePoint.position;
        }

        /// <summary>
        /// Drops the held nori onto the content's nori point and marks that content as set in the
        /// drop callback; does nothing if content is active or the spawn point holds anything.
        /// </summary>
        private void TryPlaceNori() {
            if (HasActiveContent()) {
                return;
            }

            if (ContainsAnyRegisteredMovables()) {
                return;
            }
            
            var contentToActivate = GetContentForProduct(Player.Me.ActiveMovable.AssetId);
            if (contentToActivate != null) {
                ActionsManager.Me.Drop(
                    contentToActivate.NoriTargetSpawnPoint,
                    () => contentToActivate.SetNori()
                );
            }
        }

        public bool ContainsAnyRegisteredMovables() {
            return spawnPoint.Movables.Any();
        }

        /// <summary>
        /// Only the two ids checked here map to a content, one to the Normal-sized content and one
        /// to the Half-sized one. Any other id returns null, as does a size that has no content in
        /// the list.
        /// </summary>
        [CanBeNull]
        private RollingMatContent GetContentForProduct(int productId) {
            if (productId == 6002) {
                return rollingMatContents.Find(x => x.ContentSize == RollingMatContent.ContentSizeType.Normal);
            } else if (productId == 6057) {
                return rollingMatContents.Find(x => x.ContentSize == RollingMatContent.ContentSizeType.Half);
            }
            return null;
        }

        /// <summary>
        /// Any movable on the spawn point makes the mat cuttable; the list is not checked for null
        /// entries.
        /// </summary>
        private bool CanBeCut() {
            return spawnPoint.Movables.Count > 0;
        }
    }
}
