using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pizza.Decoration
{
    /// <summary>
    /// Drives the decoration flow of one stand: entering at a decoration spot, the camera views
    /// (containers, pizza, spices) stepped through with vertical input, the chosen input provider,
    /// and leaving with right click. Shares its GameObject with the <see cref="PizzaDecorationStand"/>.
    /// </summary>
    public class PizzaDecorationFlowManager : MonoBehaviour
    {
        private const string EXIT_DECORATION_LOC_ID = "pizza_exit_decorate";

        /// <summary>
        /// One camera view of the stand with the local bounds its camera may move within.
        /// </summary>
        [Serializable]
        public class DecorationViewSettings
        {
            public PizzaDecorationStandViewBase View;
            public Vector3 MinLocalCameraPosition;
            public Vector3 MaxLocalCameraPosition;
        }

        /// <summary>
        /// Time the last topping landed on a pizza at any stand.
        /// </summary>
        public static DateTime LastToppingAddedToPizza;

        [SerializeField] private PizzaDecorationStand decorationStand;
        [SerializeField] private List<PizzaDecorationSpot> decorationSpots = new List<PizzaDecorationSpot>();
        /// <summary>
        /// Views in vertical order: "next" input moves to the following entry.
        /// </summary>
        [SerializeField] private List<DecorationViewSettings> views = new List<DecorationViewSettings>();

        private bool viewChanging;

        public event Action<PizzaBase> DecorationStarted;
        public event Action<PizzaBase> DecorationEnded;
        public event Action<PizzaDecorationSpot> DecorationSpotEntered;
        public event Action<PizzaDecorationSpot> DecorationSpotExit;
        public event Action<IPizzaDecorationInputProvider> CurrentInputProviderSet;

        public bool IsRunning { get; private set; }
        public PizzaDecorationSpot CurrentSpot { get; private set; }
        public PizzaDecorationStandViewBase CurrentDecorationView { get; private set; }
        public IPizzaDecorationInputProvider CurrentInputProvider { get; private set; }
        /// <summary>
        /// Last provider held before the current one that the stand remembers (the rolling pin is
        /// never remembered), so it can be given back after rolling.
        /// </summary>
        public IPizzaDecorationInputProvider PreviousInputProvider { get; private set; }

        public IReadOnlyList<PizzaDecorationSpot> DecorationSpots => decorationSpots;
        public bool HasAnyPizza => decorationSpots.Any(spot => spot.CurrentPizza != null);
        public bool HasAnyPizzadough => decorationSpots.Any(spot => spot.CurrentPizzaDough != null);
        /// <summary>
        /// Taking from a container makes sense only while a pizza waits on the stand.
        /// </summary>
        public bool CanEnterFromBemar => HasAnyPizza;

        public PizzaDecorationViewController PizzaDecorationViewController => GetView<PizzaDecorationViewController>();
        public PizzaDecorationBemarsViewController PizzaDecorationBemarsViewController => GetView<PizzaDecorationBemarsViewController>();

        private void Awake()
        {
            if (decorationStand == null)
            {
                decorationStand = GetComponent<PizzaDecorationStand>();
            }

            // Without configured views, the views under the stand are used in hierarchy order.
            if (views.Count == 0)
            {
                foreach (var view in GetComponentsInChildren<PizzaDecorationStandViewBase>(true))
                {
                    views.Add(new DecorationViewSettings { View = view });
                }
            }

            // Registered in Awake so other objects can find the flow manager during their Start.
            Game.KitchenServices?.ObjectContainer?.RegisterObject<PizzaDecorationFlowManager>(this);
        }

        private void Start()
        {
            var spotCameraPositions = decorationSpots.Select(spot => spot.WhereToMoveCamera).ToArray();
            foreach (var settings in views)
            {
                // Only the pizza view steps between the spots; the other views move smoothly.
                settings.View.CameraSystem.SetStepPositions(settings.View is PizzaDecorationViewController ? spotCameraPositions : new Transform[0]);
                settings.View.Init(settings.MinLocalCameraPosition, settings.MaxLocalCameraPosition);
            }

            foreach (var spot in decorationSpots)
            {
                spot.OnTriggerDecoration += HandleSpotTrigger;
                spot.ContentAssigned += HandleSpotContentAssigned;
            }

            var pizzaView = PizzaDecorationViewController;
            if (pizzaView != null)
            {
                pizzaView.CameraSystem.OnAfterDecorationSpotChanged += HandleDecorationSpotChanged;
            }
        }

        private void OnDestroy()
        {
            foreach (var spot in decorationSpots)
            {
                if (spot != null)
                {
                    spot.OnTriggerDecoration -= HandleSpotTrigger;
                    spot.ContentAssigned -= HandleSpotContentAssigned;
                }
            }

            var pizzaView = PizzaDecorationViewController;
            if (pizzaView != null && pizzaView.CameraSystem != null)
            {
                pizzaView.CameraSystem.OnAfterDecorationSpotChanged -= HandleDecorationSpotChanged;
            }

            Game.KitchenServices?.ObjectContainer?.UnRegisterObject<PizzaDecorationFlowManager>(this);
        }

        public T GetView<T>() where T : PizzaDecorationStandViewBase
        {
            foreach (var settings in views)
            {
                if (settings.View is T view)
                {
                    return view;
                }
            }

            return null;
        }

        /// <summary>
        /// Makes the provider the one decorating; the one it replaces is kept as previous when the
        /// stand remembers it.
        /// </summary>
        public void SetChosenMovable(IPizzaDecorationInputProvider provider)
        {
            if (CurrentInputProvider != null && CurrentInputProvider != provider && CurrentInputProvider.IsRememberedByDecorationStand)
            {
                PreviousInputProvider = CurrentInputProvider;
            }

            CurrentInputProvider = provider;
            CurrentInputProviderSet?.Invoke(provider);
        }

        /// <summary>
        /// Starts decorating with the provider in hand: the rolling pin goes to the first spot
        /// with dough, anything else to the first spot with a pizza.
        /// </summary>
        public void EnterDecorationFromInputProvider(IPizzaDecorationInputProvider provider)
        {
            if (IsRunning)
            {
                return;
            }

            PizzaDecorationSpot spot = provider is RollingPin
                ? decorationSpots.FirstOrDefault(s => s.CurrentPizzaDough != null)
                : decorationSpots.FirstOrDefault(s => s.CurrentPizza != null);

            if (spot == null)
            {
                spot = decorationSpots.FirstOrDefault();
            }

            if (spot == null)
            {
                return;
            }

            SetChosenMovable(provider);
            StartFlow(spot);
        }

        private void HandleSpotTrigger(PizzaDecorationSpot spot, PizzaDecorationEntrySystemType entryType)
        {
            if (IsRunning)
            {
                return;
            }

            // Dough is entered with the rolling pin already in hand.
            if (entryType == PizzaDecorationEntrySystemType.RollingPin && PizzaDecorationViewController != null)
            {
                SetChosenMovable(PizzaDecorationViewController.RollingPin);
            }

            StartFlow(spot);
        }

        private void StartFlow(PizzaDecorationSpot spot)
        {
            var pizzaView = PizzaDecorationViewController;
            if (pizzaView == null || decorationStand == null)
            {
                return;
            }

            IsRunning = true;
            viewChanging = true;
            // Clicks stay off until exit restores them, so the stand input and the world click
            // never both act.
            Game.KitchenServices?.KitchenInput?.DisableClick();

            EnterSpot(spot);

            decorationStand.Lock(spot.WhereToMoveCamera, () =>
            {
                CurrentDecorationView = pizzaView;
                pizzaView.Enter(spot.WhereToMoveCamera.position, true, () => viewChanging = false, true);
            }, 0.7f);
        }

        private void EnterSpot(PizzaDecorationSpot spot)
        {
            CurrentSpot = spot;
            spot.HandleDecorationFlowEnter();
            if (spot.CurrentPizza != null)
            {
                DecorationStarted?.Invoke(spot.CurrentPizza);
            }

            DecorationSpotEntered?.Invoke(spot);
        }

        private void ExitSpot()
        {
            var spot = CurrentSpot;
            if (spot == null)
            {
                return;
            }

            spot.HandleDecorationFlowExit();
            if (spot.CurrentPizza != null)
            {
                DecorationEnded?.Invoke(spot.CurrentPizza);
            }

            DecorationSpotExit?.Invoke(spot);
            CurrentSpot = null;
        }

        private void HandleDecorationSpotChanged(int spotIndex)
        {
            if (!IsRunning || spotIndex < 0 || spotIndex >= decorationSpots.Count || decorationSpots[spotIndex] == CurrentSpot)
            {
                return;
            }

            ExitSpot();
            EnterSpot(decorationSpots[spotIndex]);
        }

        /// <summary>
        /// Dough rolled into a pizza on the spot in use: the spot is entered again so listeners
        /// follow the new pizza.
        /// </summary>
        private void HandleSpotContentAssigned(PizzaDecorationSpot spot)
        {
            if (IsRunning && spot == CurrentSpot)
            {
                DecorationSpotExit?.Invoke(spot);
                if (spot.CurrentPizza != null)
                {
                    DecorationStarted?.Invoke(spot.CurrentPizza);
                }

                DecorationSpotEntered?.Invoke(spot);
            }
        }

        private void Update()
        {
            // Input waits until this stand holds the lock and the camera has settled.
            if (!IsRunning || viewChanging || CurrentDecorationView == null || Stand.LockedStand != decorationStand || decorationStand.locking)
            {
                return;
            }

            if (CurrentDecorationView.CanExitView && Game.Input.RightClick.GetButtonDown(true, EXIT_DECORATION_LOC_ID))
            {
                ExitFlow();
                return;
            }

            CurrentDecorationView.HandleUpdate(out bool changeView, out bool next, out bool exit);

            if (exit && !(CurrentDecorationView is PizzaDecorationViewController))
            {
                // A product taken from a side view goes straight to the pizza.
                ChangeView(PizzaDecorationViewController);
            }
            else if (changeView && CurrentDecorationView.CanExitView)
            {
                int index = views.FindIndex(settings => settings.View == CurrentDecorationView) + (next ? 1 : -1);
                if (index >= 0 && index < views.Count)
                {
                    ChangeView(views[index].View);
                }
            }
            else
            {
                CurrentDecorationView.GetInputNotification();
            }
        }

        private void ChangeView(PizzaDecorationStandViewBase view)
        {
            if (view == null || view == CurrentDecorationView)
            {
                return;
            }

            viewChanging = true;
            // The next view enters from where the camera of the last one stands.
            Vector3 position = CurrentDecorationView.Exit();
            CurrentDecorationView = view;
            view.Enter(position, false, () => viewChanging = false);
        }

        private void ExitFlow()
        {
            foreach (var settings in views)
            {
                settings.View.Deinit();
            }

            ExitSpot();
            CurrentDecorationView = null;
            CurrentInputProvider = null;
            PreviousInputProvider = null;
            CurrentInputProviderSet?.Invoke(null);
            IsRunning = false;
            viewChanging = false;

            Player.Me?.Lock(() =>
            {
                Game.KitchenServices?.KitchenInput?.RestoreClick(true);
            }, 0.7f);
        }
    }
}
