/*
 * Shows a product part's icon, localized name, optional quantity and thermal bar. Fill sets the
 * tracked part, icon and text, resets the heat to 0 and writes the quantity. Each frame Update
 * refreshes the thermal bar from the tracked part's heat. When other parts were set through
 * SetTrackedProductPart, the bar shows the mass-weighted average heat of all of them. Nothing is
 * refreshed while no part is tracked.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using LanleTix;

namespace Sushi.GUI.Hovers {
    public class GUISushiHoverHeader : MonoBehaviour {
        [SerializeField]
        Image icon;
        [SerializeField]
        TextMeshProUGUI textUGUI;
        [SerializeField]
        GUISushiThermalProgressBar thermal;
        [CanBeNull] 
        [SerializeField]
        TextMeshProUGUI quantityText;

        [CanBeNull]
        ProductPart trackedProductPart = null;
        [CanBeNull]
        List<ProductPart> trackedOthers = null;

        public void Fill(ProductPart part) {
            SetTrackedProductPart(part);

            ProductGroup productGroup = ProductsManager.Me.GetProductGroup(part.stats.productID);
            SetIcon(SushiPresentationUtils.GetProductIcon(part));
            SetText(Localization.Get(SushiPresentationUtils.GetProductPartLocKey(part)));
            ResetHeat();
            // The result is discarded; it is only false when the optional quantity text is not
            // assigned.
            _ = TrySetQuantityText(part, null);
        }

        public void SetIcon(Sprite sprite) {
            icon.sprite = sprite;
        }

        public void SetTrackedProductPart(ProductPart pp, List<ProductPart> others = null) {
            trackedProductPart = pp;
            trackedOthers = others;
        }

        public void SetText(string text) {
            textUGUI.text = text;
        }

        public void ResetHeat() {
            SetHeat(0f);
        }

        public bool TrySetQuantityText(ProductPart pp, List<ProductPart> others) {
            if (quantityText == null)
                return false;

            float quantity = GetQuantity(pp, others);
            ProductGroup productGroup = ProductsManager.Me.GetProductGroup(pp.stats.productID);
            quantityText.text = PresentationUtils.GetProductCountString(productGroup, quantity);

            return true;
        }

        void Update() {
            // Other parts may be tracked only together with a main tracked part.
            Utils.Assert(trackedProductPart != null || trackedOthers == null);

            if (trackedProductPart == null)
                return;

            SetHeat(GetSummarizedHeat());
        }

        /// <summary>
        /// For example, a tracked 1 kg part at heat 0.2 and another 3 kg part at 0.6 give (0.2 +
        /// 1.8) / 4 = 0.5. Null entries are skipped, and with a total mass of 0 the division is
        /// skipped.
        /// </summary>
        float GetSummarizedHeat() {

            if (trackedOthers == null)
                return trackedProductPart.GetSummarizedHeat();

            float totalMass = trackedProductPart.GetMass();
            float heat = trackedProductPart.GetSummarizedHeat() * totalMass;

            foreach (ProductPart other in trackedOthers) {
                if (other == null)
                    continue;

                float mass = other.GetMass();

                totalMass += mass;
                heat += other.GetSummarizedHeat() * mass;
            }

            if (totalMass > 0)
                heat /= totalMass;
            return heat;
        }

        void SetHeat(float heat) {
            thermal.Refresh(heat);
        }

        /// <summary>
        /// Sums the masses of the part and of the others, skipping nulls and entries equal to pp so
        /// the part is not counted twice.
        /// </summary>
        static float GetQuantity(ProductPart pp, List<ProductPart> others) {
            float quantity = pp.GetMass();

            if (others != null)
                foreach (ProductPart x in others)
                    if (x != null && x != pp)
                        quantity += x.GetMass();

            return quantity;
        }
    }
}
