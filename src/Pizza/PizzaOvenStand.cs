/*
 * An oven stand that registers itself in the kitchen object container and refreshes its hover
 * window when the trash count changes. A left click while holding a peel either flashes the
 * objects that block it or triggers the first matching oven spot. While the stand is hovered, the
 * incinerate input starts incineration and refreshes the hover when it ends. Base hover handling
 * is skipped while a held peel is blocked by trash.
 */
using CS.GUI;
using static Game;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pizza
{
    public class PizzaOvenStand : Stand
    {
        [SerializeField] private PizzaOvenFlowManager pizzaOvenFlowManager;

        public PizzaOvenFlowManager PizzaOvenFlowManager => pizzaOvenFlowManager;

        public override void Awake()
        {
            base.Awake();
            Game.KitchenServices?.ObjectContainer?.RegisterObject<PizzaOvenStand>(this);
        }
        
        public override void Start()
        {
            base.Start();
            // The true flag subscribes RefreshHoverOnIncineration to trash count changes;
            // OnDestroy passes false to undo it.
            PizzaOvenFlowManager?.IncinerationComponent?.TrashTrigger?.AssignCountOfObjectsChangedAction(RefreshHoverOnIncineration, true);
        }

        private void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject<PizzaOvenStand>(this);
            PizzaOvenFlowManager?.IncinerationComponent?.TrashTrigger?.AssignCountOfObjectsChangedAction(RefreshHoverOnIncineration, false);
        }

        /// <summary>
        /// The new count is ignored; any change just redraws the hover window if this stand is
        /// hovered.
        /// </summary>
        private void RefreshHoverOnIncineration(int obj)
        {
            RefreshHover();
        }

        public override void OnLeftClick()
        {
            if(GameManager.Paused)
                return;
            if (Player.Me.ActiveMovable is PizzaPeel peel)
            {
                // Trash blocks the peel interaction, so the blocking objects flash red and no spot
                // is triggered.
                if (PizzaOvenFlowManager.InteractionBlockedDueToTrash)
                {
                    PizzaOvenFlowManager.ShowInteractionBlockingObjects();
                    return;
                }
                var potentialSpot = PizzaOvenFlowManager.TryFindCorrectSpot(peel);
                if (potentialSpot != null)
                {
                    potentialSpot.TriggerInteraction();
                }
            }
        }

        private void Update()
        {
            if (Game.KitchenServices.KitchenInput.CurrentHovered == this)
            {
                // The hover check comes first, so the input is read only while this stand is
                // hovered.
                if (Game.Input.SortPrevious.GetButtonDown(true,"DLC_Pizza_oven_incinerate"))
                {
                    // RefreshHover runs as the completion callback so the hover window shows the
                    // new trash state.
                    PizzaOvenFlowManager.HandleIncineration(RefreshHover);
                }
            }
            
            if (Game.KitchenServices.KitchenInput.CurrentHovered == this && Player.Me.ActiveMovable is PizzaPeel)
            {
                Game.Input.LeftClick.GetButtonDown(true, "DLC_Pizza_oven_inspect");
            }
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            // The base hover is skipped only when the player holds a peel and trash blocks
            // interaction. The display coroutine still runs in either case.
            if ((!(Player.Me.ActiveMovable is PizzaPeel) || !PizzaOvenFlowManager.InteractionBlockedDueToTrash)) {
                base.OnHover(over, beforeClick);
            }

            if (over) {
                shouldDisplayOnHover = true;
                StartCoroutine(DisplayOnHover(0));
            } else {
                shouldDisplayOnHover = false;
            }
        }
        
        protected void RefreshHover()
        {
            // The window is redrawn only while this stand is the hovered object.
            if (Game.KitchenServices.KitchenInput.CurrentHovered == this)
            {
                sendInfoToHoverWindow();
            }
        }

        protected override void sendInfoToHoverWindow() {
            GUIKitchen.Me.hoverWindow.Show(this);
        }
    }
}
