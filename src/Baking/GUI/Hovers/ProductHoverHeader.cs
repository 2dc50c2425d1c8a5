/*
 * Header of the product hover, showing name, icon, quantity and heat bars. It tracks either one
 * product part with optional companion parts or a whole product. The Set methods fill name, icon
 * and quantity once. Update recomputes heat every frame from the tracked part, averaging over the
 * companions by mass. SetHeat turns that value into text colors, the name background and the green
 * and red fill bars.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Baking.GUI.Hovers
{
    public class ProductHoverHeader : MonoBehaviour
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI tmpName;
        [SerializeField] private TextMeshProUGUI tmpQuantity;
        [SerializeField] private Image productIcon;
        [SerializeField] private Image nameBackground;
        [SerializeField] private Image greenBar;
        [SerializeField] private Image redBar;
        [SerializeField] private Color colorDark;
        [SerializeField] private Color colorLight;

        /// <summary>
        /// Null while a whole product is tracked, which makes Update report zero heat.
        /// </summary>
        private ProductPart trackedProductPart;
        private List<ProductPart> otherTracked = new List<ProductPart>();

        void Update()
        {
            if (trackedProductPart != null)
            {
                // With no companion list the heat comes from the part alone; otherwise it is a
                // mass-weighted average over the group.
                if (otherTracked == null)
                {
                    SetHeat(trackedProductPart.GetSummarizedHeat());
                }
                else
                {
                    SetHeat(GetAverageHeat());
                }
            }
            else
            {
                SetHeat(0);
            }
        }

        public void SetTrackedProductPart(ProductPart productPart, List<ProductPart> others = null)
        {
            trackedProductPart = productPart;
            otherTracked = others;

            // A null part clears tracking but leaves the previous name, icon and quantity on
            // screen.
            if (productPart == null)
            {
                return;
            }

            ProductGroup pg = TemporalSingleton<ProductsManager>.Me.GetProductGroup(productPart.stats.productID);

            SetProductName("product_" + productPart.ID);
            SetIcon(pg.icon);
            float amt = productPart.GetMass();
            if (others != null)
            {
                foreach (ProductPart pp in others)
                {
                    // Companions add their mass, skipping nulls and the tracked part itself so it
                    // is not counted twice: a part of 200 with companions of 150 and null gives
                    // 350.
                    if (pp != null && pp != productPart)
                    {
                        amt += pp.GetMass();
                    }
                }
            }
            tmpQuantity.text = PresentationUtils.GetProductCountString(pg, amt);
        }

        public void SetTrackedProduct(Product product)
        {
            // Clearing the tracked part sends Update to SetHeat(0), so whole products show the
            // not-hot colors and empty bars.
            trackedProductPart = null;
            otherTracked = null;

            SetProductName("product_" + product.ID);
            SetIcon(product.group.icon);
            tmpQuantity.text = PresentationUtils.GetProductCountString(product);
        }

        private void SetProductName(string locID)
        {
            tmpName.text = locID;
        }

        private void SetIcon(Sprite productIcon)
        {
            if (productIcon != null)
            {
                this.productIcon.gameObject.SetActive(true);
                this.productIcon.sprite = productIcon;
            }
            else
            {
                this.productIcon.gameObject.SetActive(false);
            }
        }

        private float GetTotalMass()
        {
            float totMass = 0;

            if (trackedProductPart != null)
            {
                totMass += trackedProductPart.GetMass();
                // Expects otherTracked to be non-null, which holds because Update calls
                // GetAverageHeat only in that case.
                foreach (ProductPart pp in otherTracked)
                {
                    if (pp != null)
                    {
                        totMass += pp.GetMass();
                    }
                }
            }

            return totMass;
        }

        private float GetAverageHeat()
        {
            float heat = 0;

            if (trackedProductPart != null)
            {
                // Mass-weighted average: parts at heat 100 with mass 2 and heat 40 with mass 3
                // give (200 + 120) / 5 = 64.
                heat += trackedProductPart.GetSummarizedHeat() * trackedProductPart.GetMass();
                foreach (ProductPart pp in otherTracked)
                {
                    if (pp != null)
                    {
                        heat += pp.GetSummarizedHeat() * pp.GetMass();
                    }
                }
            }

            // Division happens only for a non-zero weighted sum, so an all-cold or massless group
            // returns 0 without dividing by zero mass.
            if (heat != 0)
            {
                heat /= GetTotalMass();
            }

            return heat;
        }

        public void SetHeat(float heat)
        {
            // Anything above 0.01 counts as hot: the name background appears and the text switches
            // to colorLight.
            bool hot = heat > 0.01f;

            if (nameBackground != null)
            {
                nameBackground.gameObject.SetActive(hot);
            }

            Color c = hot ? colorLight : colorDark;

            if (tmpName != null)
            {
                tmpName.color = c;
            }

            if (tmpQuantity != null)
            {
                tmpQuantity.color = c;
            }
            if (greenBar != null && redBar != null)
            {
                // Unity clamps fillAmount to 0..1, so heat 50 fills green to 0.5 with red empty,
                // and heat 150 fills green fully and red to 0.5.
                float heatFraction = heat * 0.01f;
                greenBar.fillAmount = heatFraction;
                redBar.fillAmount = heatFraction - 1.0f;
            }
        }
    }
}
