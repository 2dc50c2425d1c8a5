/*
 * Handles the spices view. On each update where the view isn't changing, it raycasts from the
 * virtual cursor for a clickable that is a decoration input provider able to enter decoration, and
 * hovers it. On a click, it hands that provider to the flow manager as the chosen movable and
 * reports exit. Highlight state lives in two fields shared by HandleInput, UpdateHighlight and
 * Exit.
 */
using UnityEngine;

namespace Pizza.Decoration
{
    public class SpicesDecorationViewController : PizzaDecorationStandViewBase
    {
        public override string LocalizationKey => "pizza_decoration_change_view_pizza_herbs";

        public override float HandleUpdate(out bool changeView, out bool next, out bool exit)
        {
            float lifeUpdate = base.HandleUpdate(out changeView, out next, out exit);

            // A successful pick sets exit so the stand leaves this view.
            if (!changeView && HandleInput())
            {
                exit = true;
            }

            return lifeUpdate;
        }

        public override void GetInputNotification()
        {
            ShowSelectionInput(true);
        }

        /// <summary>
        /// A click counts only while something is highlighted. showLabel is passed to the input
        /// call together with the action key.
        /// </summary>
        private bool ShowSelectionInput(bool showLabel)
        {
            if (IsHighlightingTarget && Game.Input.LeftClick.GetButtonDown(showLabel, "pizza_decorate_take_product"))
            {
                return true;
            }

            return false;
        }

        public override Vector3 Exit()
        {
            // Clearing the highlight on exit unhovers the last product.
            this.UpdateHighlight(null);
            return base.Exit();
        }

        bool IsHighlightingTarget = false;
        Clickable LastHighlightedProduct;
        private bool HandleInput()
        {
            Vector3 cachedCursorPosition = CS.GUI.GUIKitchen.Me.WorldSpaceVirtualCursor.transform.position;

            // Reset on each call. UpdateHighlight sets it again when something is hovered.
            IsHighlightingTarget = false;

            if (RaycastHelpers.TryHitFromScreenPosition(cachedCursorPosition, 100f, LayerMask.GetMask("Ingredient"), null, out Clickable decorationSpot, out Vector3 hitPoint, false))
            {
                // Clickables that aren't providers, or that can't enter decoration, are
                // unhighlighted.
                if (decorationSpot is IPizzaDecorationInputProvider decorationInputProvider && decorationInputProvider.CanEnterDecoration)
                {
                    UpdateHighlight(decorationSpot);

                    // Stored after UpdateHighlight, so the next change of target can unhover this
                    // one.
                    LastHighlightedProduct = decorationSpot;

                    if (ShowSelectionInput(true))
                    {
                        // Unhovered before the provider is handed over.
                        UpdateHighlight(null);

                        PizzaDecorationStand.GetFlowManager()?.SetChosenMovable(decorationInputProvider);

                        return true;
                    }
                }
                else
                {
                    UpdateHighlight(null);
                }
            }
            else
            {
                UpdateHighlight(null);
            }

            return false;
        }

        void UpdateHighlight(Clickable currentProduct)
        {
            // The previous product is unhovered only when it differs, so hovering the same product
            // every frame doesn't flicker it off.
            if (LastHighlightedProduct != null && LastHighlightedProduct != currentProduct)
            {
                LastHighlightedProduct.OnHover(false, false, false);
            }

            if (currentProduct != null)
            {
                currentProduct.OnHover(true, false, false);
            }

            IsHighlightingTarget = currentProduct != null;
        }
    }
}
