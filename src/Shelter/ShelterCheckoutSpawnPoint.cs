/*
 * Turns a spawn point into a checkout slot that holds one plated dish at a time. Registering a
 * Container locks it in place, scores it through the shared checkout service and, unless it is
 * being restored from a save, waits for the checkout window. The dish is registered with the base
 * point only once SetChoices has created the slotted dish; otherwise it is unlocked and handed
 * back to the player. Unregistering unlocks the dish and refreshes quest requirement progress. In
 * sandbox mode the dish is instead reviewed, counted for achievements and destroyed, and saves
 * record the container's global id together with its choices.
 */
using Newtonsoft.Json;
using Pizza;
using Shelter.GUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using Object = UnityEngine.Object;

namespace Shelter
{
    public class ShelterCheckoutSpawnPoint : SpawnPoint
    {
        // public fields and properties
        public ShelterCheckoutDish CurrentlySlottedDish { get; private set; }
        /// <summary>
        /// True while a checkout window opened from this point is running, whether it follows a new
        /// dish being placed or a reassignment of the order.
        /// </summary>
        public bool IsDuringCheckout { get; private set; }
        
        // private fields

        private static readonly Collider[] containerCheckCache = new Collider[50];
        
        /// <summary>
        /// Box offset from this point's position and used to find containers on load; the center is
        /// added without rotation, and the extents are halved again for the overlap query.
        /// </summary>
        [Header("Shelter checkout")]
        [SerializeField]
        private Bounds containerDetectionBounds;
        
        [SerializeField]
        private LayerMask containerDetectionLayer;

        [SerializeField]
        private bool drawBounds;
        /// <summary>
        /// Holds the dish's CanBreak value from before locking, is restored on unlock and is
        /// written to saves; because it is a single field, each new lock overwrites it.
        /// </summary>
        private bool lockedContainerCanBreakState = true;
        /// <summary>
        /// Set only inside DestroySlottedDish, so that UnregisterMovable skips the quest progress
        /// update for a dish that is about to be destroyed.
        /// </summary>
        private bool isClearing;
        /// <summary>
        /// Records the original enabled state of each collider disabled by locking; TryAdd keeps
        /// the first state recorded for a collider, and entries are cleared only in OnDestroy.
        /// </summary>
        private readonly Dictionary<Collider, bool> cachedCollidersStates = new Dictionary<Collider, bool>();
        /// <summary>
        /// Collider copies created while locking; they are destroyed on unlock and when this point
        /// is destroyed.
        /// </summary>
        private readonly List<Collider> createdCollidersCopy = new List<Collider>();

        // events
        public event Action<ShelterCheckoutSpawnPoint, ShelterCheckoutDish> SlottedDishChanged;
        /// <summary>
        /// Static, so a listener hears choice changes from every checkout point through one
        /// subscription.
        /// </summary>
        public static event Action<ShelterCheckoutSpawnPoint> ChoicesChanged;
        public event Action CheckoutUIShowing;

        // private properties
        private GUIShelterCheckout CheckoutGui => TemporalSingleton<GUIShelter>.Me.Checkout;
        private ShelterCheckoutService CheckoutService => Game.CurrentShelterGameService.CheckoutService;

        // public methods

        public override void Awake()
        {
            base.Awake();
            // Registration goes through Game.CurrentShelterGameService, so that service must exist
            // before this object awakes.
            CheckoutService.RegisterCheckoutPoint(this);
        }

        private void OnDestroy()
        {
            CheckoutService.UnregisterCheckoutPoint(this);
            cachedCollidersStates.Clear();
            createdCollidersCopy.ForEach(x => Destroy(x));
            createdCollidersCopy.Clear();
        }

        public override void Update()
        {
            base.Update();

            if (CurrentlySlottedDish == null)
            {
                return;
            }

            // Pressing the special action while hovering the slotted dish reopens the checkout
            // window so its order can be reassigned; nothing happens when the service reports no
            // checkout options.
            if (CurrentlySlottedDish.DishContainer.IsHovered && CheckoutService.AnyCheckoutOptions())
            {
                if (Game.Input.SpecialAction.GetButtonDown(true, "tut_checkoutAssignOrder"))
                {
                    StartCoroutine(SelectOrderForSlottedDishCoroutine());
                }
            }
        }

        /// <summary>
        /// Updates choices for currently slotted dish.
        /// </summary>
        public void SetChoices(Container container, ShelterCheckoutDishScore score, ShelterCheckoutChoices choices)
        {
            // The first call creates the slotted dish and fires both events, and AddDishCoroutine
            // relies on this to know that an order was chosen in the window. Later calls overwrite
            // the existing choices in place and fire only ChoicesChanged.
            if (CurrentlySlottedDish == null)
            {
                CurrentlySlottedDish = new ShelterCheckoutDish(container, score, choices);

                if (choices.FactionQuest != null)
                {
                    CheckoutService.UpdateDishQuestRequirementProgress(choices.QuestRequirement);
                }

                SlottedDishChanged?.Invoke(this, CurrentlySlottedDish);
                ChoicesChanged?.Invoke(this);
                return;
            }

            // Captured before CopyValues replaces the requirement, so that progress is refreshed
            // both for the requirement the dish leaves and for the one it joins; if they are the
            // same requirement, it is refreshed twice.
            FactionQuestRequirement oldRequirement = CurrentlySlottedDish.CheckoutChoices.QuestRequirement;
            CurrentlySlottedDish.CheckoutChoices.CopyValues(choices);

            if (oldRequirement != null)
            {
                CheckoutService.UpdateDishQuestRequirementProgress(oldRequirement);
            }

            if (choices.QuestRequirement != null)
            {
                CheckoutService.UpdateDishQuestRequirementProgress(choices.QuestRequirement);
            }

            ChoicesChanged?.Invoke(this);
        }

        // coroutines

        /// <summary>
        /// Opens deliver UI window.
        /// </summary>
        private IEnumerator SelectOrderForSlottedDishCoroutine()
        {
            IsDuringCheckout = true;
            yield return CheckoutGui.StartCheckout(this, CurrentlySlottedDish.DishContainer, CurrentlySlottedDish.Score);
            IsDuringCheckout = false;
        }

        public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
        {
            Container plateContainer = toRegister as Container;
            if (plateContainer == null)
            {
                return;
            }
            
            if (Singleton<GameManager>.Me.IsSandboxMode)
            {
                StartCoroutine(AddSandboxDishCoroutine(plateContainer, copy, pay, playSound));
            }
            else
            {
                // A dish restored from a save already has its slotted dish set by DelayedLoadDish,
                // so the window is skipped.
                bool showUI = !fromSave;
                StartCoroutine(AddDishCoroutine(plateContainer, copy, pay, playSound, showUI));
            }
        }

        private IEnumerator AddDishCoroutine(Container plate, bool copy, bool pay, bool playSound, bool showUI)
        {
            IsDuringCheckout = true;

            // The dish is locked before scoring and before the window opens, so it cannot break,
            // cool, take new movables or be clicked while the player chooses.
            LockDish(plate);

            GUIShelterCheckout checkoutGui = CheckoutGui;
            ShelterCheckoutDishScore score = CheckoutService.CalculateDishScore(plate);

            if (showUI)
            {
                CheckoutUIShowing?.Invoke();
                yield return checkoutGui.StartCheckout(this, plate, score);

                // CurrentlySlottedDish is set only when SetChoices ran during the window. If it is
                // still null, no order was chosen, so the dish is unlocked and picked up again
                // through ActionsManager without base registration.
                if (CurrentlySlottedDish == null)
                {
                    UnlockDish(plate);
                    Singleton<ActionsManager>.Me.Pick(plate);

                    IsDuringCheckout = false;
                    yield break;
                }
            }

            // This line is reached with a slotted dish that came either from the window or from a
            // loaded save.
            base.RegisterMovable(plate, copy, pay, playSound);
            IsDuringCheckout = false;
        }

        /// <summary>
        /// In the sandbox path nothing is locked or registered with the base point: the review
        /// window opens, and once it closes the dish is counted for achievements and destroyed
        /// along with its parts.
        /// </summary>
        private IEnumerator AddSandboxDishCoroutine(Container plate, bool copy, bool pay, bool playSound)
        {
            GUIShelter gui = TemporalSingleton<GUIShelter>.Me;
            gui.SandboxDishReview.OpenWindow(plate);

            if (playSound && !string.IsNullOrEmpty(onRegisterMovableSound))
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(
                    onRegisterMovableSound,
                    transform, 1f, null,
                    onRegisterMovableSoundDelay);
            }

            // Polls once per frame until the review window is no longer active.
            while (gui.SandboxDishReview.IsActive)
            {
                yield return null;
            }

            var shelterService = Game.CurrentShelterGameService;
            shelterService.AchievementsService.UpdateSoldSkewerDishesCount(plate);
            // The score is calculated here only to supply the recipe id for the sold-dishes count.
            shelterService.AchievementsService.UpdateSoldDishesCount(shelterService.CheckoutService.CalculateDishScore(plate).Recipe.ID);

            PizzaCheckoutWindow.DestroyContainerWithParts(plate);
        }


        public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
        {
            // The dish is unlocked and cleared before base unregistration, so SlottedDishChanged
            // reports null to its listeners.
            if (CurrentlySlottedDish != null)
            {
                UnlockDish(CurrentlySlottedDish.DishContainer);
                FactionQuestRequirement oldRequirement = CurrentlySlottedDish.CheckoutChoices.QuestRequirement;
                CurrentlySlottedDish = null;

                // Skipped while clearing, because DestroySlottedDish destroys the dish straight
                // after.
                if (!isClearing && oldRequirement != null)
                {
                    CheckoutService.UpdateDishQuestRequirementProgress(oldRequirement);
                }

                SlottedDishChanged?.Invoke(this, CurrentlySlottedDish);
            }
            return base.UnregisterMovable(what, stayInHand);
        }

        protected override bool CheckMove(IMovable movable)
        {
            Container container = movable as Container;
            if (container == null)
            {
                return false;
            }

            // A container with no fluid and either a null or empty parts list is refused, so for
            // example an empty plate cannot be checked out.
            if (!container.IsAnyFluid && (container.Parts == null || container.Parts.Count == 0))
            {
                return false;
            }

            return true;
        }

        public void DestroySlottedDish()
        {
            if (CurrentlySlottedDish == null)
            {
                return;
            }

            // The container is read before UnregisterMovable, because that call sets
            // CurrentlySlottedDish to null.
            isClearing = true;
            Container plateToClear = CurrentlySlottedDish.DishContainer;
            UnregisterMovable(plateToClear, false);
            PizzaCheckoutWindow.DestroyContainerWithParts(plateToClear);
            isClearing = false;
        }

        private void LockDish(Container dishContainer)
        {
            lockedContainerCanBreakState = dishContainer.PhysicsController.CanBreak;
            dishContainer.PhysicsController.CanBreak = false;

            dishContainer.SetAllAsKinematic();
            dishContainer.CanContainMovables = false;
            LockTransferContext = true;

            dishContainer.PhysicsController.temperatureReduction = false;
            foreach (ProductPart childPart in dishContainer.GetPartsRecursive())
            {
                childPart.PhysicsController.temperatureReduction = false;
            }

            
            // Every nested movable becomes unclickable and has its colliders replaced by copies
            // parented to this point; the copies keep the dish's collision shapes while the
            // originals are disabled.
            foreach (IMovable movable in dishContainer.MovablesRecursive)
            {
                if (movable is Clickable clickable)
                {
                    clickable.CanBeClicked = false;
                }

                CreateMovableCollidersCopy(movable);
            }

            dishContainer.allowTasteContents = false;
        }

        /// <summary>
        /// Copies only enabled, non-trigger colliders, but records and disables every non-null
        /// collider, including triggers. If InsertColliderCopy returns a BoxCollider for an object
        /// named Plate, the copy's object is renamed Plate_BoxCollider_ColliderCopy; if it returns
        /// null, the empty object is destroyed.
        /// </summary>
        private void CreateMovableCollidersCopy(IMovable movable)
        {
            foreach (Collider collider in movable.PhysicsController.colliders)
            {
                if (!collider.IsNull())
                {
                    if (!collider.isTrigger && collider.enabled)
                    {
                        GameObject copyObject = CreateColliderCopyBaseObject(collider);

                        var createdCopy = DecorationItemsHelper.InsertColliderCopy(copyObject, collider);
                        if (createdCopy != null)
                        {
                            createdCollidersCopy.Add(createdCopy);
                            copyObject.name = $"{collider.gameObject.name}_{createdCopy.GetType().Name}_ColliderCopy";
                        }
                        else
                        {
                            Destroy(copyObject);
                        }
                    }

                    cachedCollidersStates.TryAdd(collider, collider.enabled);
                    collider.enabled = false;
                }
            }
        }

        /// <summary>
        /// Builds an empty object under this point at the collider's world position and rotation.
        /// It takes its layer from MovableBackup.LayerBackup when that component is present, and
        /// otherwise from the collider's own object.
        /// </summary>
        private GameObject CreateColliderCopyBaseObject(Collider collider)
        {
            GameObject copyObject = new GameObject();
            copyObject.transform.SetParent(transform);

            MovableBackup movableBackup = collider.GetComponent<MovableBackup>();
            if (movableBackup != null)
            {
                copyObject.layer = movableBackup.LayerBackup;
            }
            else
            {
                copyObject.layer = collider.gameObject.layer;
            }

            copyObject.transform.position = collider.transform.position;
            copyObject.transform.rotation = collider.transform.rotation;
            // Uses the source's world scale as the local scale under this point, so the copy
            // matches the source's size only while this point's world scale is one.
            copyObject.transform.localScale = collider.transform.lossyScale;
            return copyObject;
        }
        
        /// <summary>
        /// Sets parameters that were changed as part of locking the dish.
        /// </summary>
        private void UnlockDish(Container dishContainer)
        {
            // CanContainMovables and temperatureReduction are set to true here, not back to the
            // values they had before locking.
            dishContainer.PhysicsController.CanBreak = lockedContainerCanBreakState;
            dishContainer.CanContainMovables = true;
            
            dishContainer.PhysicsController.temperatureReduction = true;
            foreach (ProductPart childPart in dishContainer.GetPartsRecursive())
            {
                childPart.PhysicsController.temperatureReduction = true;
            }

            foreach (IMovable movable in dishContainer.MovablesRecursive)
            {
                if (movable is Clickable clickable)
                {
                    clickable.CanBeClicked = true;
                }

                // A collider with no recorded state keeps its current enabled flag.
                foreach (Collider collider in movable.PhysicsController.colliders)
                {
                    if (!collider.IsNull() && cachedCollidersStates.TryGetValue(collider, out bool enabled))
                    {
                        collider.enabled = enabled;
                    }
                }
            }
            // Every recorded copy is destroyed, whichever dish created it.
            createdCollidersCopy.ForEach(x => Destroy(x));
            createdCollidersCopy.Clear();

            dishContainer.allowTasteContents = true;
        }

        private IEnumerator DelayedLoadDish(Save pointSave, Container container)
        {
            // Waits one physics step and one frame before scoring the loaded container.
            yield return new WaitForFixedUpdate();
            yield return null;

            // The dish is set directly rather than through SetChoices, so no events fire and no
            // quest progress is updated. Having the dish set also makes the fromSave registration
            // below skip the window and go straight to base registration.
            CurrentlySlottedDish = new ShelterCheckoutDish(
                container,
                Game.CurrentShelterGameService.CheckoutService.CalculateDishScore(container),
                new ShelterCheckoutChoices(pointSave.choicesSave)
            );

            RegisterMovable(container, false, false, playSound: false, fromSave: true);
        }

        public Save TryGetSave()
        {
            // Returns null when no dish is slotted, so an empty point stores nothing.
            if (CurrentlySlottedDish != null)
            {
                return new Save(CurrentlySlottedDish, lockedContainerCanBreakState);
            }
            return null;
        }

        public void ApplySave(Save pointSave, Container container)
        {
            // Set before the delayed load; locking during RegisterMovable turns it off again.
            container.CanContainMovables = true;
            StartCoroutine(DelayedLoadDish(pointSave, container));
        }

        public void GetPotentialLoadedContainers(List<Container> targetList)
        {
            // The half-extents are extents / 2, which is a quarter of the size: bounds of size (1,
            // 1, 1) give half-extents of 0.25 and a box 0.5 wide, rotated with this point.
            int hitCount = Physics.OverlapBoxNonAlloc(
                transform.position + containerDetectionBounds.center,
                containerDetectionBounds.extents / 2f,
                containerCheckCache,
                transform.rotation,
                containerDetectionLayer,
                QueryTriggerInteraction.Ignore
            );

            Collider[] currentHits = containerCheckCache;

            // The shared static buffer holds 50 hits; a full buffer may mean some hits were
            // dropped, so the query repeats with the allocating call to get all of them.
            if (hitCount >= containerCheckCache.Length)
            {
                currentHits = Physics.OverlapBox(
                    transform.position + containerDetectionBounds.center,
                    containerDetectionBounds.extents / 2f,
                    transform.rotation,
                    containerDetectionLayer,
                    QueryTriggerInteraction.Ignore
                );
                hitCount = currentHits.Length;
            }

            for (int i = 0; i < hitCount; i++)
            {
                Container container = currentHits[i].gameObject.GetComponentInParent<Container>();

                // Appends to targetList without clearing it, and skips containers already in it,
                // since several colliders can belong to one container.
                if (container != null && !targetList.Contains(container))
                {
                    targetList.Add(container);
                }
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (drawBounds)
            {
                // Draws the full bounds size without rotation, which is larger than the box that
                // is actually queried.
                Gizmos.DrawCube(transform.position + containerDetectionBounds.center, containerDetectionBounds.size);
            }
        }

        [Serializable]
        public class Save
        {
            public int containerGlobalId;
            public bool lockedContainerCanBreakState;
            public ShelterCheckoutChoices.Save choicesSave;

            /// <summary>
            /// Parameterless constructor used by Newtonsoft.Json when deserializing.
            /// </summary>
            [JsonConstructor]
            private Save()
            {
            }

            public Save(ShelterCheckoutDish currentlySlottedDish, bool lockedContainerCanBreakState)
            {
                containerGlobalId = currentlySlottedDish.DishContainer.GlobalId;
                choicesSave = currentlySlottedDish.CheckoutChoices.GetSave();
                this.lockedContainerCanBreakState = lockedContainerCanBreakState;
            }
        }
    }
}
