/*
 * Runs the pizza decoration stand's ingredient-container view. While the view is active,
 * HandleUpdate raycasts from the virtual cursor onto the IngredientArea layer and highlights the
 * non-empty BemarBase it hits. A left click hands that container to the flow manager and ends the
 * view. Entering raises ViewEntered, sets IsSelected and parks the sauce ladle at its default spot
 * if the current input provider holds sauce; Exit undoes the flag and the highlight.
 */
namespace Pizza.Decoration
{
    using CS.GUI;
    using UnityEngine;

    public class PizzaDecorationBemarsViewController : PizzaDecorationStandViewBase
    {
        /// <summary>
        /// Container whose insides were last highlighted, kept so the highlight can be switched off
        /// when the cursor leaves or the view exits.
        /// </summary>
        private BemarBase lastHighlightedemar;
        /// <summary>
        /// Set while the cursor rests on a non-empty container; DecorateInput reports a click only
        /// while it is true.
        /// </summary>
        private bool      IsHighlightingNonEmptyBemar;

        public event System.Action ViewEntered;
        public event System.Action ViewExit;

        private bool isSelected;
        public  bool IsSelected => isSelected;

        public override string LocalizationKey => "pizza_decoration_change_view_ingredients";

        protected override void Awake()
        {
            base.Awake();

            // Detached again in OnDestroy so a destroyed view is not called back on enter.
            OnAfterEnter += PizzaDecorationBemarsViewControllerOnAfterEnter;
        }

        protected virtual void OnDestroy()
        {
            OnAfterEnter -= PizzaDecorationBemarsViewControllerOnAfterEnter;
        }

        private void PizzaDecorationBemarsViewControllerOnAfterEnter(Vector3 value)
        {
            if (Stand.LockedStand is PizzaDecorationStand stand)
            {
                ViewEntered?.Invoke();
                isSelected = true;

                if (stand.FlowManager.CurrentInputProvider is BemarBase bemar
                    && bemar.BemarContains.CurrentInsidesType == BemarInsidesType.Sauce)
                {
                    stand.PizzaDecorationLadleComponent.MoveTo(stand.PizzaDecorationLadleComponent.PizzaSauceLadleDefaultTransform);
                }
            }
        }

        /// <summary>
        /// The base result is returned unchanged; cursor input is processed only when the base did
        /// not ask for a view change, and a chosen container becomes exit = true.
        /// </summary>
        public override float HandleUpdate(out bool changeView, out bool next, out bool exit)
        {
            var ret = base.HandleUpdate(out changeView, out next, out exit);
            if (!changeView)
            {
                if (HandleInput())
                {
                    exit = true;
                }
            }

            return ret;
        }

        public override Vector3 Exit()
        {
            ViewExit?.Invoke();
            isSelected = false;
            lastHighlightedemar?.ShouldHighlightInsides(false);

            return base.Exit();
        }


        public override void GetInputNotification()
        {
            DecorateInput(true);
        }

        /// <summary>
        /// showLabel is forwarded with the take-product key: GetInputNotification passes true,
        /// HandleInput passes false.
        /// </summary>
        private bool DecorateInput(bool showLabel)
        {
            if (IsHighlightingNonEmptyBemar && Game.Input.LeftClick.GetButtonDown(showLabel, "pizza_decorate_take_product"))
            {
                return true;
            }

            return false;
        }

        private bool HandleInput()
        {
            if (Stand.LockedStand is PizzaDecorationStand stand)
            {
                // If the decoration stand's flow manager forbids entering from a container,
                // nothing is highlighted or cleared this frame.
                if (!stand.FlowManager.CanEnterFromBemar)
                {
                    return false;
                }
            }

            // Stays true only when the ray misses, which is what clears the previous highlight
            // below.
            bool highlighting = true;
            bool decorated = false;
            
            if (RaycastHelpers.TryHitFromScreenPosition(CS.GUI.GUIKitchen.Me.WorldSpaceVirtualCursor.transform.position, 100, 
                        LayerMask.GetMask("IngredientArea"), null, out BemarBase bemar, out _))
            {
                highlighting = false;
                
                // Moving straight from one container to another switches off the old highlight
                // before the new one is lit.
                if (bemar != lastHighlightedemar)
                {
                    lastHighlightedemar?.ShouldHighlightInsides(false);
                }

                if (!bemar.IsEmpty)
                {
                    IsHighlightingNonEmptyBemar = true;

                    bemar.ShouldHighlightInsides(true);
                    lastHighlightedemar = bemar;

                    if (DecorateInput(false))
                    {
                        if (Stand.LockedStand is PizzaDecorationStand pizza)
                        {
                            if (bemar.BemarContains.CurrentInsidesType == BemarInsidesType.Sauce)
                            {
                                pizza.PizzaDecorationLadleComponent.MoveTo(bemar.PizzaSauceLadleTransform);
                            }
                        }

                        // The sauce ladle is moved to this container's ladle point first; then the
                        // flow manager is told which container was chosen.
                        PizzaDecorationStand.GetFlowManager()?.SetChosenMovable(bemar);
                        bemar.OnHover(false, true);
                        decorated = true;
                    }
                }
            }
            else
            {
                IsHighlightingNonEmptyBemar = false;
            }

            if (highlighting)
            {
                lastHighlightedemar?.ShouldHighlightInsides(false);
            }

            return decorated;
        }
    }
}
