/*
 * Shows a nigiri. The header is filled from it, the wasabi row is toggled, and one preset row is
 * filled for each attached product in order, without the grouping the maki hover does. First
 * throws if there are more products than free rows. A chosen object is hidden when the nigiri has
 * neither wasabi nor products.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using LanleTix;

namespace Sushi.GUI.Hovers
{
    public class GUISushiNigiriHover : GUIObjectHover
    {
        [SerializeField]
        private List<GUISushiContainerHoverListElement> listElements;

        [SerializeField]
        private GUISushiHoverHeader header;

        [SerializeField]
        private GameObject wasabiElement;

        [SerializeField]
        private GameObject objectToHideWhenContentEmpty;

        public void Show(Nigiri nigiri)
        {
            gameObject.SetActive(true);
            header.Fill(nigiri);
            wasabiElement.SetActive(nigiri.HasWasabi);
            listElements.ForEach(x => x.gameObject.SetActive(false));

            foreach (SushiProductData sushiProductData in nigiri.AttachedProducts)
            {
                GUISushiContainerHoverListElement element = listElements.First(x => x.IsFree);

                // The quantity is scaled by 0.001 for quantityInKg, so 120 becomes 0.12.
                SushiContainerHoverRowData data = new SushiContainerHoverRowData(productGroup: TemporalSingleton<ProductsManager>.Me.GetProductGroup(sushiProductData.ProductId), quantityInKg: sushiProductData.Quantity * 0.001f, parts: null, mixture: null, productPart: null, showMultiplicity: false, tempuraData: sushiProductData.TempuraData);
        
                element.Fill(data);
            }
            
            /*
             * Hack: This is because there is a small layout group rebuild in the end. We can't pre-emptively change
             * these otherwise.
             */
            bool isContentEmptyNow = !nigiri.HasWasabi &&
                                     nigiri.AttachedProducts.Count == 0;

            // Emptiness is computed from the nigiri's data rather than from the rows' active
            // state.
            objectToHideWhenContentEmpty.SetActive(!isContentEmptyNow);
        }

        public override void Hide()
        {
            if (IsShown)
            {
                base.Hide();
            }
        }
    }
}
