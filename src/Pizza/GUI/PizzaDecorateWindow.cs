/*
 * Coordinates the pizza decoration screen by listening to the decoration flow manager and
 * redrawing the pizza panel, in-hand panel, hover panel and bemar drawer. Entering a spot stores
 * it, opens the window and refreshes; leaving a spot closes the window. Every refresh redraws the
 * pizza panel for currentSpot and re-runs Select on the remembered element. Refreshes also fire
 * when a product is added to the entered pizza, when sauce is added, when the topping spawn area
 * changes, and when the current input system reports triggered as false. Flow-manager
 * subscriptions are made after the scene loads and undone in OnDestroy.
 */
using CS.GUI;
using Pizza.Decoration;
using UnityEngine;
using LanleTix;

namespace Pizza.GUI
{
    public class PizzaDecorateWindow : GUIGenericWindow
    {
        [SerializeField]
        PizzaDecoratePizzaPanel decoratePanel;

        [SerializeField]
        PizzaDecorateInHandPanel inHandPanel;

        [SerializeField]
        PizzaDecorateHoverPanel hoverPanel;

        [SerializeField]
        PizzaDecorateBemarDrawerPanel bemarDrawerPanel;

        PizzaDecorationSpot currentSpot;
        /// <summary>
        /// Both are derived from currentSpot, so they are null until a spot has been entered, and
        /// they follow whatever that spot holds when read.
        /// </summary>
        PizzaBase currentPizza => currentSpot?.CurrentPizza;
        PizzaDough currentDough => currentSpot?.CurrentPizzaDough;

        /// <summary>
        /// Last element chosen through an input provider, kept so Refresh can show it again or drop
        /// it once it is no longer enabled.
        /// </summary>
        IUIPizzaDecorateElement selectedDecorateElement;
        
        void Start()
        {
            // Wiring to the flow manager is deferred to the scene-load callback, which removes
            // itself so that it runs once.
            GameManager.Me.OnLoadSceneComplete += Me_OnLoadSceneComplete;
            gameObject.SetActive(false);
            PizzaDecorationSauceComponent.OnAddSauceToPizza += PizzaDecorationSauceComponent_OnAddSauceToPizza;
        }

        void Me_OnLoadSceneComplete()
        {
            GameManager.Me.OnLoadSceneComplete -= Me_OnLoadSceneComplete;

            // If the container or the flow manager is missing, no events are wired and the window
            // never reacts to spots.
            var flowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();

            if (flowManager != null)
            {
                flowManager.DecorationSpotEntered += FlowManager_DecorationSpotEntered;

                flowManager.DecorationSpotExit += FlowManager_DecorationSpotExit;
                flowManager.CurrentInputProviderSet += FlowManager_CurrentInputProviderSet;
                flowManager.PizzaDecorationViewController.CurrentInputSystemSet += PizzaDecorationViewController_CurrentInputSystemSet;
                flowManager.PizzaDecorationViewController.CurrentInputSystemCleared += PizzaDecorationViewController_CurrentInputSystemCleared;
                flowManager.PizzaDecorationBemarsViewController.ViewEntered += ShowBemarDrawerPanel;
                flowManager.PizzaDecorationBemarsViewController.ViewExit += HideBemarDrawerPanel;

                // The topping tool is optional, and only when it exists do spawn-area changes
                // trigger refreshes.
                var toppingComponent = flowManager.PizzaDecorationViewController.GetInputSystem<PizzaDecorationToppingComponent>();
                if (toppingComponent != null)
                {
                    toppingComponent.FakedToppingDecorationTool.SpawnAreaSizeChanged += FakedToppingDecorationTool_SpawnAreaSizeChanged;
                }
            }
        }

        protected override void OnDestroy()
        {
            // Mirrors the wiring done after scene load. The static sauce event is removed too,
            // since a static event would otherwise keep this destroyed window as a listener.
            var flowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
            
            if (flowManager != null)
            {
                flowManager.DecorationSpotEntered -= FlowManager_DecorationSpotEntered;

                flowManager.DecorationSpotExit -= FlowManager_DecorationSpotExit;
                flowManager.CurrentInputProviderSet -= FlowManager_CurrentInputProviderSet;
                flowManager.PizzaDecorationViewController.CurrentInputSystemSet -= PizzaDecorationViewController_CurrentInputSystemSet;
                flowManager.PizzaDecorationViewController.CurrentInputSystemCleared -= PizzaDecorationViewController_CurrentInputSystemCleared;
                flowManager.PizzaDecorationBemarsViewController.ViewEntered -= ShowBemarDrawerPanel;
                flowManager.PizzaDecorationBemarsViewController.ViewExit -= HideBemarDrawerPanel;

                var toppingComponent = flowManager.PizzaDecorationViewController.GetInputSystem<PizzaDecorationToppingComponent>();
                if (toppingComponent != null)
                {
                    toppingComponent.FakedToppingDecorationTool.SpawnAreaSizeChanged -= FakedToppingDecorationTool_SpawnAreaSizeChanged;
                }
            }
  
            PizzaDecorationSauceComponent.OnAddSauceToPizza -= PizzaDecorationSauceComponent_OnAddSauceToPizza;
            base.OnDestroy();
        }

        /// <summary>
        /// Triggered is attached to whichever input system becomes current and detached when it is
        /// cleared, so only systems between set and clear can refresh the window.
        /// </summary>
        private void PizzaDecorationViewController_CurrentInputSystemSet(IPizzaDecorationInputSystemComponent inputSystem)
        {
            inputSystem.Triggered += InputSystem_Triggered;
        }

        private void PizzaDecorationViewController_CurrentInputSystemCleared(IPizzaDecorationInputSystemComponent inputSystem)
        {
            inputSystem.Triggered -= InputSystem_Triggered;
        }

        void FlowManager_DecorationSpotEntered(PizzaDecorationSpot spot)
        {
            // The product-added subscription is per pizza; on exit it is removed from the pizza
            // the spot holds at that time.
            if (spot.CurrentPizza != null)
            {
                spot.CurrentPizza.PizzaIngredientsComponent.OnDecorationProductAdded += PizzaIngredientsComponent_OnDecorationProductAdded;
            }

            OpenWindow();
            Show(spot);
        }

        void FlowManager_DecorationSpotExit(PizzaDecorationSpot spot)
        {
            if (spot.CurrentPizza != null)
            {
                spot.CurrentPizza.PizzaIngredientsComponent.OnDecorationProductAdded -= PizzaIngredientsComponent_OnDecorationProductAdded;
            }

            CloseWindow();
        }
        
        private void PizzaIngredientsComponent_OnDecorationProductAdded(IPizzaDecorationProduct obj)
        {
            Refresh();
        }

        private void FakedToppingDecorationTool_SpawnAreaSizeChanged(float obj)
        {
            Refresh();
        }

        private void PizzaDecorationSauceComponent_OnAddSauceToPizza()
        {
             Refresh();
        }

        private void FlowManager_CurrentInputProviderSet(IPizzaDecorationInputProvider provider)
        {
            if (provider is IUIPizzaDecorateElement decorateElement)
            {
                Select(decorateElement);
            }
        }

        /// <summary>
        /// Refreshes only when triggered is false, when the tool stops acting, and not when it
        /// starts.
        /// </summary>
        private void InputSystem_Triggered(bool triggered)
        {
            if (triggered == false)
            {
                Refresh();
            }
        }

        private void Show(PizzaDecorationSpot spot)
        {
            gameObject.SetActive(true);
            currentSpot = spot;
            Refresh();
        }

        private void Refresh()
        {
            decoratePanel.Show(currentPizza, currentDough);
            Select(selectedDecorateElement);
        }

        /// <summary>
        /// An element reporting DecorateEnabled as false counts as no selection: it is forgotten
        /// and the in-hand panel hides. For example, once a held ingredient becomes disabled, the
        /// next Refresh clears it.
        /// </summary>
        private void Select(IUIPizzaDecorateElement decorateElement)
        {
            selectedDecorateElement = decorateElement;

            if (selectedDecorateElement != null && !selectedDecorateElement.DecorateEnabled)
            {
                selectedDecorateElement = null;
            }
            
            if (selectedDecorateElement != null)
            {
                inHandPanel.Show(selectedDecorateElement);
            }
            else
            {
                inHandPanel.Hide();
            }
        }

        /// <summary>
        /// Hover entry points only drive the hover panel and leave the selection untouched.
        /// </summary>
        public void Hover(IUIPizzaDecorateElement decorateElement)
        {
            hoverPanel.Show(decorateElement);
        }

        public void HideHover()
        {
            hoverPanel.Hide();
        }
        
        /// <summary>
        /// Driven by the bemar view's enter and exit events.
        /// </summary>
        private void ShowBemarDrawerPanel()
        {
            bemarDrawerPanel.Show();
        }

        private void HideBemarDrawerPanel()
        {
            bemarDrawerPanel.Hide();
        }
    }
}
