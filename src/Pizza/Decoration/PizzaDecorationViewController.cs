/*
 * Runs the pizza decoration view. It collects the child input-system components and picks the one
 * that accepts the current provider's input type. On each update it looks along the camera ray,
 * switching to the rolling pin over dough and back to the earlier provider over pizza. Camera
 * decoration-spot events are forwarded to the active system when it implements the spot-events
 * interface. The camera spot index is saved on exit so the next Enter returns there, and the
 * CurrentInputSystem setter raises cleared and set events around each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Pizza.Decoration
{
    public class PizzaDecorationViewController : PizzaDecorationStandViewBase
    {
        /// <summary>
        /// Updated in HandleUpdate with the camera spot position while a system is active and the
        /// camera looks at a pizza. LastPizzaDoughSpot does the same for dough.
        /// </summary>
        public Vector3 LastPizzaSpot { get; private set; } = Vector3.zero;
        public Vector3 LastPizzaDoughSpot { get; private set; } = Vector3.zero;
        public event Action<IPizzaDecorationInputSystemComponent> CurrentInputSystemCleared;
        public event Action<IPizzaDecorationInputSystemComponent> CurrentInputSystemSet;

        public override string LocalizationKey => "pizza_decoration_change_view_pizza";

        [SerializeField]
        private RollingPin rollingPin;

        /// <summary>
        /// Filled once in Awake from child components. Its order decides which system
        /// FirstOrDefault picks when several accept the same type.
        /// </summary>
        List<IPizzaDecorationInputSystemComponent> pizzaDecorationInputSystems = new List<IPizzaDecorationInputSystemComponent>();

        public RollingPin RollingPin
        {
            get
            {
                // Falls back to a scene search when the serialized reference is empty, and keeps
                // the result.
                if (rollingPin == null)
                {
                    this.rollingPin = FindObjectOfType<RollingPin>();
                }

                return this.rollingPin;
            }
        }

        IPizzaDecorationInputSystemComponent currentInputSystem;
        public IPizzaDecorationInputSystemComponent CurrentInputSystem
        {
            get
            {
                return currentInputSystem;
            }
            set
            {
                // Cleared fires for the old value before it is replaced, then Set fires for the
                // new one. Assigning null fires only Cleared, and assigning the same instance
                // fires both.
                if (currentInputSystem != null)
                {
                    CurrentInputSystemCleared?.Invoke(currentInputSystem);
                }

                currentInputSystem = value;

                if (currentInputSystem != null)
                {
                    CurrentInputSystemSet?.Invoke(currentInputSystem);
                }

            }
        }

        Vector3 cachedEntryPosition;
        /// <summary>
        /// Null when the stand has no flow manager.
        /// </summary>
        IPizzaDecorationInputProvider CurrentInputProvider => PizzaDecorationStand.GetFlowManager()?.CurrentInputProvider;

        /// <summary>
        /// The cursor stays hidden while no provider is chosen.
        /// </summary>
        protected override bool CursorVisible => base.CursorVisible && CurrentInputProvider != null;

        bool IsRollingPinActive => CurrentInputSystem is PizzaDecorationRollingPinComponent;

        /// <summary>
        /// While the rolling pin system is active, leaving the view waits on the pin's CanRoll.
        /// Otherwise leaving is always allowed.
        /// </summary>
        public override bool CanExitView => IsRollingPinActive ? rollingPin.CanRoll : true;

        /// <summary>
        /// Int32.MinValue means no saved spot. Exit stores the camera's spot index, and Deinit
        /// resets it to this value.
        /// </summary>
        int currentSavedPositionIndex = Int32.MinValue;

        protected override void Awake()
        {
            base.Awake();

            // InitSystem runs after each enter, with the entry position.
            OnAfterEnter += InitSystem;
            CameraSystem.OnBeforeDecorationSpotChanged += CameraSystemOnBeforeDecorationSpotChanged;
            CameraSystem.OnAfterDecorationSpotChanged += CameraSystemOnAfterDecorationSpotChanged;

            var componentsInChildrens = GetComponentsInChildren<IPizzaDecorationInputSystemComponent>();

            foreach (var item in componentsInChildrens)
            {
                pizzaDecorationInputSystems.Add(item);
            }
        }

        private void Start()
        {
            // Subscribed in Start through the property, so the scene fallback lookup has resolved
            // the pin by then.
            RollingPin.PizzaRolled += HandleInputChangeAfterPizzaRoll;
        }

        protected virtual void OnDestroy()
        {
            OnAfterEnter -= InitSystem;
            RollingPin.PizzaRolled -= HandleInputChangeAfterPizzaRoll;
        }

        public T GetInputSystem<T>()
        {
            foreach (var item in pizzaDecorationInputSystems)
            {
                if (item is T casted)
                {
                    return casted;
                }
            }

            return default;
        }

        /// <summary>
        /// After rolling, the flow manager's current provider is re-initialized, and the after-spot
        /// handler is replayed with the saved index.
        /// </summary>
        private void HandleInputChangeAfterPizzaRoll(int arg1, PizzaSize arg2)
        {
            ChangeProvider(CurrentInputProvider);
            CameraSystemOnAfterDecorationSpotChanged(currentSavedPositionIndex);
        }

        /// <summary>
        /// The order matters: the old system is turned off at the cached position, the flow manager
        /// gets the new movable, and then a system is chosen. The rolling pin enters from the
        /// camera position, while others reuse the cached entry position.
        /// </summary>
        private void ChangeProvider(IPizzaDecorationInputProvider provider)
        {
            CurrentInputSystem?.Trigger(false, cachedEntryPosition);

            PizzaDecorationStand.GetFlowManager()?.SetChosenMovable(provider);

            InitSystem(provider is RollingPin ? Camera.main.transform.position : cachedEntryPosition);
        }

        public override void Deinit()
        {
            base.Deinit();
            // Every collected system is killed, not just the current one.
            pizzaDecorationInputSystems.ForEach((sys) => sys.Kill());

            currentSavedPositionIndex = Int32.MinValue;
            // Clearing through the setter raises CurrentInputSystemCleared for the previous
            // system.
            CurrentInputSystem = null;
        }

        private void CameraSystemOnAfterDecorationSpotChanged(int spot)
        {
            if (CurrentInputSystem is IPizzaDecorationSpotEventsProvider decorationSpotEventsProvider)
            {
                decorationSpotEventsProvider.OnAfterPizzaDecorationSpotChanged();
            }
        }

        private void CameraSystemOnBeforeDecorationSpotChanged(int spot, bool nextSpotIsAvailable)
        {
            if (CurrentInputSystem is IPizzaDecorationSpotEventsProvider decorationSpotEventsProvider)
            {
                decorationSpotEventsProvider.OnBeforePizzaDecorationSpotChanged();
            }
        }

        private void InitSystem(Vector3 position)
        {
            cachedEntryPosition = position;
            // Only a non-empty provider gets a system. Otherwise the current system is deactivated
            // and cleared. When no system accepts the type, the previous system stays current.
            if (CurrentInputProvider != null && !CurrentInputProvider.IsEmpty)
            {
                var inputSystem = pizzaDecorationInputSystems.FirstOrDefault(sys => sys.IsValidForSystemType(CastMovableToInputType(CurrentInputProvider)));
                if (inputSystem != null)
                {
                    this.CurrentInputSystem = inputSystem;

                    // The system is initialized from the provider before Trigger, so the topping
                    // tool already holds the ingredient when its sight shows.
                    CurrentInputSystem.InitFromProvider(CurrentInputProvider);
                    CurrentInputSystem?.Trigger(true, position);
                }
            }
            else
            {
                CurrentInputSystem?.Trigger(false, position);
                CurrentInputSystem = null;
            }
        }

        public bool IsOverPizzaOrDough(out bool overPizza, out bool overDough)
        {
            overPizza = false;
            overDough = false;
            Vector3 origin = Camera.main.transform.position;

            float maxDistance = 100f;
            int layerMask = LayerMask.GetMask("Ingredient");

            // Dough is tested first. A dough hit leaves overPizza false, so the two flags are
            // never both true.
            if (RaycastHelpers.TryHitFromPosition<PizzaDough>(origin, Camera.main.transform.forward, maxDistance, layerMask, null, out PizzaDough pizzaDough, out Vector3 pizzaHit))
            {
                overDough = true;
            }
            else if (RaycastHelpers.TryHitFromPosition<PizzaBase>(origin, Camera.main.transform.forward, maxDistance, layerMask, null, out PizzaBase pizzaBase, out Vector3 pizzaHit2))
            {
                overPizza = true;
            }

            return overPizza || overDough;
        }

        private PizzaDecorationInputSystemType CastMovableToInputType(IPizzaDecorationInputProvider inputProvider)
        {
            if (inputProvider != null)
            {
                return inputProvider.GetInputType();
            }
            else
            {
                // A null provider maps to Spice.
                return PizzaDecorationInputSystemType.Spice;
            }
        }

        public override float HandleUpdate(out bool changeView, out bool next, out bool exit)
        {
            float lifeUpdate = 0f;
            changeView = false;
            next = false;
            exit = false;
            // The base view update runs only when there is no system or when the current one can
            // update.
            if (CurrentInputSystem == null || (CurrentInputSystem?.CanUpdate ?? true))
            {
                lifeUpdate = base.HandleUpdate(out changeView, out next, out exit);
            }

            // Switching rules: with the rolling pin active over pizza, a rolling pin provider goes
            // back to the previous provider, and any other provider is re-initialized. With
            // another system active, dough switches to the rolling pin. With no system, dough also
            // switches to the rolling pin.
            if (IsOverPizzaOrDough(out bool overPizza, out bool overDough))
            {
                if (CurrentInputSystem != null)
                {

                    // The spot position is recorded only when both the current index and its
                    // position are found.
                    if (CameraSystem.GetCurrentPosition(out int pos) && CameraSystem.GetPosition(pos, out var position))
                    {
                        if (overPizza)
                        {
                            this.LastPizzaSpot = position;
                        }
                        else if (overDough)
                        {
                            this.LastPizzaDoughSpot = position;
                        }
                    }

                    if (IsRollingPinActive)
                    {
                        if (overPizza)
                        {
                            if (CurrentInputProvider is RollingPin)
                            {
                                ChangeProvider(PizzaDecorationStand.GetFlowManager()?.PreviousInputProvider);
                            }
                            else
                            {
                                ChangeProvider(CurrentInputProvider);
                            }
                        }
                    }
                    else
                    {
                        if (overDough)
                        {
                            ChangeProvider(RollingPin);
                        }
                    }
                }
                else if (overDough)
                {
                    ChangeProvider(RollingPin);
                }
            }

            // The system is not stepped on a frame where the view is changing.
            if (!changeView)
            {
                if (CurrentInputSystem?.CanUpdate ?? false)
                {
                    // The system's step result is added to the base view's result.
                    lifeUpdate += CurrentInputSystem?.StepUpdate(CurrentInputProvider) ?? 0f;
                }
            }

            return lifeUpdate;
        }

        public override void Enter(Vector3 position, bool forceUsePosition = false, System.Action onEnd = null, bool ignoreTime = false)
        {
            // Returns to the saved spot unless the caller forces the given position, no spot is
            // saved, or the lookup fails.
            if (!forceUsePosition && currentSavedPositionIndex != int.MinValue && CameraSystem.GetPosition(currentSavedPositionIndex, out var decorationSpotPosition))
            {
                TriggerCameraEnter(decorationSpotPosition, onEnd, ignoreTime);
            }
            else
            {
                TriggerCameraEnter(position, onEnd, ignoreTime);
            }
        }

        public override Vector3 Exit()
        {
            if (CameraSystem.GetCurrentPosition(out int pos))
            {
                // Saved before the system is deactivated, so the next Enter can come back to this
                // spot.
                currentSavedPositionIndex = pos;
            }

            CurrentInputSystem?.Trigger(false, Vector3.zero);
            return base.Exit();
        }


    }
}
