/*
 * Shows a hover for either a whole product or a product part with its companion parts. Each public
 * Show fills the name, icon, quantity and radiation, and sets up or hides the thermal display. It
 * then ends in the private Show, which activates the hover and adds a pipette hover below it when
 * a pipette is held. Both open paths are skipped while the shelter player holds a weapon. Hide is
 * refused while a pipette strategy runs, and Update closes the hover once neither target is set.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI.Hovers
{
    /// <summary>
    /// Hover for a whole product or for a product part (with the other parts shown with it): name,
    /// icon, quantity, radiation and, for parts, the thermal state. Each Show overload sets one of
    /// the two targets and clears the other.
    /// </summary>
    public class ProductHover : GUIObjectHover
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI productName;
        [SerializeField] private Image productIcon;
        [SerializeField] private TMP_Text quantityText;
        [SerializeField] private TMP_Text radiationValue;
        [SerializeField] private GameObject radiationLayoutGroup;
        [SerializeField] private GUIHoverProductThermalState thermal;

        /// <summary>
        /// The latest Show sets exactly one of HoveredPart and HoveredProduct; OtherParts is set
        /// only together with a part and may be null.
        /// </summary>
        public ProductPart HoveredPart { get; private set; }
        public Product HoveredProduct { get; private set; }
        public List<ProductPart> OtherParts { get; private set; }

        /// <summary>
        /// Kept open while the pipette context strategy runs, like the other product hovers.
        /// </summary>
        public override bool ShouldForceVisible
        {
            get
            {
                if (ContextStrategyController.Me.CurrentContextRelation != null)
                {
                    // The strategy is found by comparing its Name with a fixed string; any
                    // matching update strategy keeps the hover open.
                    if (ContextStrategyController.Me.CurrentContextRelation.UpdateStrategies.Where(x => x.Name.Equals("PipetteContextStrategy")).FirstOrDefault() != null)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void Show(Product product)
        {
            if (HideHoverDueToRifle())
            {
                return;
            }

            HoveredPart = null;
            HoveredProduct = product;
            OtherParts = null;

            // Without a product group, the name falls back to a key built from the product ID.
            productName.text = product.group != null ? product.group.NameLocId : "product_" + product.ID;
            productIcon.sprite = PresentationUtils.GetIcon(product);
            quantityText.text = PresentationUtils.GetProductCountString(product);
            // A whole product's radiation comes from its ID, while a part's radiation is
            // calculated from the part itself.
            SetRadiation(RadiationCalculator.GetProductRadioactivity(product.ID));

            if (thermal != null)
            {
                // The thermal view stops tracking any earlier part and is hidden, since it applies
                // only to parts.
                thermal.SetTrackedProductPart(null, null);
                thermal.gameObject.SetActive(false);
            }

            Show();
        }

        public void Show(ProductPart part)
        {
            Show(part, null);
        }

        /// <summary>
        /// The quantity sums the hovered part and the others; the radiation is the hovered part's.
        /// </summary>
        public void Show(ProductPart part, List<ProductPart> others)
        {
            if (HideHoverDueToRifle())
            {
                return;
            }

            HoveredPart = part;
            HoveredProduct = null;
            OtherParts = others;

            ProductGroup group = ProductsManager.Me.GetProductGroup(part.stats.productID);
            productName.text = group != null ? group.NameLocId : "product_" + part.stats.productID;
            productIcon.sprite = PresentationUtils.GetIcon(part.stats);

            // Masses are summed, skipping null entries and the hovered part if it also appears in
            // others, so it is not counted twice; for example, a 200 part plus others of 100 and
            // 50 gives 350.
            float mass = part.GetMass();
            if (others != null)
            {
                foreach (var other in others)
                {
                    if (other != null && other != part)
                    {
                        mass += other.GetMass();
                    }
                }
            }
            quantityText.text = PresentationUtils.GetProductCountString(group, mass);
            SetRadiation(RadiationCalculator.Calculate(part));

            if (thermal != null)
            {
                thermal.gameObject.SetActive(true);
                thermal.SetTrackedProductPart(part, others);
            }

            Show();
        }

        private void Show()
        {
            gameObject.SetActive(true);

            // Holding a pipette adds its hover under this one.
            if (Player.Me.ActiveMovable is Pipette pipette)
            {
                // The pipette hover is placed under LayoutRoot when it is set, and otherwise under
                // this object's transform.
                GUIKitchen.Me.hoverWindow.ShowAdditive(pipette, LayoutRoot != null ? LayoutRoot : transform);
            }
        }

        private void SetRadiation(int radiation)
        {
            radiationValue.text = radiation.ToString();
            // The radiation row shows only for positive values; for example, 0 hides it.
            radiationLayoutGroup.SetActive(radiation > 0);
        }

        private static bool HideHoverDueToRifle()
        {
            return GameManager.Me.GameState.HasFlag(GameState.Shelter) && Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon != null;
        }

        protected override void Update()
        {
            base.Update();

            // The pickup hint appears while an InfiniteProduct is hovered and the player holds
            // nothing.
            if (Game.KitchenServices.KitchenInput.CurrentHovered is InfiniteProduct && Player.Me.ActiveMovable == null)
            {
                Game.Input.LeftClick.ShowUIHint("tut_pickup");
            }

            // The hover closes once the tracked object is gone.
            if (HoveredProduct == null && HoveredPart == null)
            {
                Hide();
            }
        }

        public override void Hide()
        {
            if (ShouldForceVisible)
            {
                return;
            }

            if (IsShown)
            {
                base.Hide();
                // The thermal view stops tracking only when an actual hide happens.
                if (thermal != null)
                {
                    thermal.SetTrackedProductPart(null, null);
                }
            }
        }
    }
}
