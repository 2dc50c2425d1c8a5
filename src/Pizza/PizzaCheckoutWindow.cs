/*
 * Runs pizza delivery at a checkout window. When a plate holding a pizza lands on the checkout
 * spawn point, the window stores the plate and the pizza, refreshes the pizza's ingredient
 * covering and forces the phone open on the order delivery view. The player then either picks an
 * order or closes the phone; closing hands the plate back. After a pick, the plate is detached
 * from the spawn point, made kinematic and unbreakable, and tweened along the path points through
 * an opened door. Once the door closes, the order is ended, paid and archived, and the plate is
 * destroyed along with everything on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Baking.GUI.PhoneUI;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Pizza.GUI.PhoneUI;
using UnityEngine;
using WI;
using Sequence = DG.Tweening.Sequence;

namespace Pizza
{
    public class PizzaCheckoutWindow : Stand
    {
        [SerializeField]
        private PizzaCheckoutSpawnpoint checkoutSpawnpoint;

		public PizzaCheckoutSpawnpoint CheckoutSpawnpoint => checkoutSpawnpoint;

        [SerializeField]
        private PizzaCheckoutDoor pizzaCheckoutDoor;

        [SerializeField]
        private List<Transform> movePlatePathPoints = new List<Transform>();

        [SerializeField]
        private float platePathDuration = 4f;

        /// <summary>
        /// Non-null from the report until the order ends or is abandoned; IsInCheckoutProcess, and
        /// through it the spawn point's CheckMove, use this to refuse a second plate.
        /// </summary>
        private PizzaPlate currentPizzaPlate;
        private PizzaBase currentPizza;

        private PizzaOrder currentPizzaOrder;
        
        public bool IsPlayerFocusOnCheckout { get; private set; }

        public bool IsInCheckoutProcess => currentPizzaPlate != null;
        
        public event Action OnPlayerFocusBegin;

        public event Action<PizzaOrder, PizzaBase> PizzaCheckedOut;

        public event Action<bool> OnPlayerFocusEnd;

        public override void Awake()
        {
            base.Awake();
            
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        }

        protected virtual void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        }
        
        //Handle focus window calling
        public void ReportPizzaPlateOnCheckout(PizzaPlate pizzaPlate)
        {
            // A plate with no pizza starts no checkout and leaves all state unchanged.
            if (!pizzaPlate.MovablesRecursive.Any(x => x is PizzaBase))
                return;
            
            currentPizzaPlate = pizzaPlate;
            // Only the first pizza found in the plate's nested movables is tracked.
            currentPizza = currentPizzaPlate.MovablesRecursive.Find(x => x is PizzaBase) as PizzaBase;
            
            currentPizza.PizzaIngredientsComponent.IngredientsCoveringController.UpdateRenderTextures();
            currentPizza.PizzaIngredientsComponent.IngredientsCoveringController.Process(null);
            
            OnPlayerFocusBegin?.Invoke();

            var paymentApp = PhoneController.Me.GetView<OrdersApp, OrderDeliveryView>();
            var detailsView = PhoneController.Me.GetView<OrdersApp, OrderDeliveryDetailsView>();
            // Removing before adding keeps exactly one handler per view, even if a plate is
            // reported more than once.
            paymentApp.OnForceHide -= ExitWithoutSelectOrder;
            paymentApp.OnForceHide += ExitWithoutSelectOrder;
            detailsView.OnForceHide -= ExitWithoutSelectOrder;
            detailsView.OnForceHide += ExitWithoutSelectOrder;
            
            //Show the order window
            PhoneController.Me.GetApp<OrdersApp>().PizzaCheckoutWindow = this;

            // The phone is shown before the delivery view is forced open inside it.
            PhoneController.Me.ForceShowPhone();
            PhoneController.Me.ForceOpenApp<OrdersApp, OrderDeliveryView>();
        }
        
        public void SelectOrder(PizzaOrder pizzaOrder)
        {
            // The handlers are removed before the phone hides, so only the delivery path continues
            // for this plate.
            currentPizzaOrder = pizzaOrder;

            PhoneController.Me.GetView<OrdersApp, OrderDeliveryView>().OnForceHide -= ExitWithoutSelectOrder;
            PhoneController.Me.GetView<OrdersApp, OrderDeliveryDetailsView>().OnForceHide -= ExitWithoutSelectOrder;
            PhoneController.Me.HideWindow();
            
            MovePlateToDoor();
        }

        private void ExitWithoutSelectOrder()
        {
            PhoneController.Me.GetView<OrdersApp, OrderDeliveryView>().OnForceHide -= ExitWithoutSelectOrder;
            PhoneController.Me.GetView<OrdersApp, OrderDeliveryDetailsView>().OnForceHide -= ExitWithoutSelectOrder;
            PhoneController.Me.HideWindow();
            
            // The plate goes back into the player's hands, and clearing it reopens the spawn point
            // to new plates.
            ActionsManager.Me.Pick(currentPizzaPlate);

            currentPizzaPlate = null;
            currentPizza = null;
        }

        public void MovePlateToDoor()
        {
            // Guards against a call with no plate on the checkout, such as after the player has
            // already exited.
            if (currentPizzaPlate == null)
            {
                Debug.LogError("Missing pizza plate on checkout");
                return;
            }

            // Triggers are destroyed and the plate is unregistered right away. Opening the door,
            // detaching the pizza and starting the path all wait one frame.
            PreparePlateToTransport(currentPizzaPlate);

            // The lambda reads currentPizzaPlate when it runs, one frame later.
            Game.Coroutines.StartWaitForNextFrame(() =>
                                                   {
                                                       pizzaCheckoutDoor.Open();
                                                       MasterAudio.PlaySound3DAtTransformAndForget("ElevatorWorkDoor", transform);
                                                       PreparePizzaToTransport(currentPizzaPlate);
                                                       DoPlateMove();
                                                   });
        }

        void PreparePlateToTransport(PizzaPlate pizzaPlate)
        {
            PreparePlatePropertiesToTransport(pizzaPlate);
            foreach (var pizzaPlateContainer in pizzaPlate.GetContainersRecursive(true))
            {
                var triggers = pizzaPlateContainer.GetComponentsInChildren<ContainsTrigger>();
                foreach (var trigger in triggers)
                    DestroyImmediate(trigger);
            }
            checkoutSpawnpoint.UnregisterMovable();
        }

        private void PreparePlatePropertiesToTransport(PizzaPlate pizzaPlate)
        {
            if (pizzaPlate != null)
            {
                // Kinematic so the path tween moves the plate without physics acting on it;
                // CanBreak false keeps it intact along the way.
                pizzaPlate.PhysicsController.CanBreak = false;
                pizzaPlate.containerInCheckout = true;
                pizzaPlate.PhysicsController.MoveRigidbody.isKinematic = true;
            }
        }

        private void PreparePizzaToTransport(PizzaPlate pizzaPlate)
        {
            PreparePlatePropertiesToTransport(pizzaPlate);
            // The pizza is reparented to the root of the plate's hierarchy and made kinematic as
            // well.
            currentPizza.gameObject.transform.parent = pizzaPlate.gameObject.transform.root;
            currentPizza.PhysicsController.MoveRigidbody.isKinematic = true;
        }

        private void DoPlateMove()
        {
            // The path starts at the plate's current position, then each path point in list order;
            // three points give four positions, covered in platePathDuration seconds (4 by
            // default).
            var path = new List<Vector3>();
            path.Add(currentPizzaPlate.transform.position);
            movePlatePathPoints.ForEach(x => path.Add(x.position));

            currentPizzaPlate.transform.DOPath(path.ToArray(), platePathDuration).OnComplete(() =>
                                                                                             {
                                                                                                 // The order is ended only after the door has fully
                                                                                                 // closed behind the plate.
                                                                                                 pizzaCheckoutDoor.Close(() => { EndOrder(); });
                                                                                             });
        }

        void EndOrder()
        {
            var pizzaServices = Game.Services;
            // A rejected order ends the checkout with no payment, and the plate is discarded and
            // the references cleared; with no pizza service the order is still paid.
            if(pizzaServices.TryGetService<PizzaService>(out var pizzaService) && !pizzaService.OrdersManager.EndOrder(currentPizzaOrder, currentPizza))
            {
                DestroyContainerWithParts(currentPizzaPlate);
                currentPizzaPlate = null;
                currentPizza = null;
                return;
            }

            // Pays the reward as profit. Prestige is added only when a pizza service with player
            // stats exists.
            PlayerStats.Me.ChangeCash(currentPizzaOrder.Reward, PlayerStats.CashType.PROFIT);
            
            if (pizzaService?.PlayerStats != null)
                pizzaService.PlayerStats.AddPrestige(Game.Configurations.Pizza.Constants.PizzaOrdersConstants.PrestigeForOrder);

            // The archived summary view is filled from the newest order-history entry before it is
            // opened and shown.
            PhoneController.Me.GetView<OrdersApp, ArchivedOrderSummaryView>().SetData(Game.Services.GetService<PizzaService>().OrdersSummaryManager.GetHistory(1).Last().ToArchivedOrderData());
                                                               
            PhoneController.Me.ForceOpenApp<OrdersApp, ArchivedOrderSummaryView>();
            PhoneController.Me.ForceShowPhone();
            // Pressing back on the summary hides the phone.
            PhoneController.Me.GetView<OrdersApp, ArchivedOrderSummaryView>().CustomActionOnBack += () =>
                                                                   {
                                                                       PhoneController.Me.HideWindow();
                                                                   };
            
            // Listeners get the order and pizza before the plate and its contents are destroyed.
            PizzaCheckedOut?.Invoke(currentPizzaOrder, currentPizza);

            DestroyContainerWithParts(currentPizzaPlate);

            currentPizzaPlate = null;
            currentPizza = null;
        }

        /// <summary>
        /// Destroys every nested movable, empties the container's own movables list, then removes
        /// the container's object through CheckoutStand.
        /// </summary>
        public static void DestroyContainerWithParts(Container c)
        {
            foreach (var movable in c.MovablesRecursive)
            {
                Destroy(movable.gameObject);
            }
            c.movables.Clear();
            CheckoutStand.DestroyMainContainterObject(c);
        }
        
    }
    
    /// <summary>
    /// A door that slides along local X. Open moves it to MoveDistance over OpenTime, Close returns
    /// it to 0 over CloseTime, and each calls its optional callback when its tween finishes.
    /// </summary>
    [Serializable]
    public class PizzaCheckoutDoor
    {
        public Transform Door;
        public float MoveDistance = 2f;
        public float CloseTime = 2f;
        public float OpenTime = 2f;

        public void Close(Action onComplete = null)
        {
            Door.DOLocalMoveX(0f, CloseTime).OnComplete(() =>
                                                        {
                                                            onComplete?.Invoke();
                                                        });
        }

        public void Open(Action onComplete = null)
        {
            Door.DOLocalMoveX(MoveDistance, OpenTime).OnComplete(() =>
                                                                 {
                                                                     onComplete?.Invoke();
                                                                 });
        }
    }
}
