/*
 * Shows a maki's contents. The header is filled from the maki, every preset row is deactivated,
 * and then the attached products are grouped by product id and tempura flag with their quantities
 * summed. Each group fills the first row that reports IsFree, and First throws if no row is free,
 * so the preset list must hold at least as many rows as there are groups. Hide only forwards to
 * the base when the window is shown.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using CS.GUI.Utils;
using UnityEngine;
using LanleTix;

namespace Sushi.GUI.Hovers
{
    public class GUISushiMakiRollHover : GUIObjectHover
    {
        [SerializeField]
        private List<GUISushiContainerHoverListElement> listElements;

        [SerializeField]
        private GUISushiHoverHeader header;

        public void Show(Maki maki)
        {
            gameObject.SetActive(true);
            header.Fill(maki);
            listElements.ForEach(x => x.gameObject.SetActive(false));

            foreach (Entry entry in GetEntries(maki))
            {
                GUISushiContainerHoverListElement element = listElements.First(x => x.IsFree);

                // The summed quantity is scaled by 0.001 for quantityInKg, so a sum of 250 becomes
                // 0.25. No parts or mixture are passed, so the row's thermal value comes only from
                // what Fill sets.
                SushiContainerHoverRowData data = new SushiContainerHoverRowData(productGroup: TemporalSingleton<ProductsManager>.Me.GetProductGroup(entry.productId), quantityInKg: entry.summedQuantity * 0.001f, parts: null, mixture: null, productPart: null, showMultiplicity: false, tempuraData: entry.tempuraData);
        
                element.Fill(data);
            }
        }

        private static IEnumerable<Entry> GetEntries(Maki maki)
        {
            // Keying on (product id, has tempura) keeps the same ingredient with and without
            // tempura as separate rows. Each row keeps the tempura data of the first product seen
            // for its key.
            Dictionary<(int, bool), Entry> entriesByProductId = new Dictionary<(int, bool), Entry>();

            foreach (SushiProductData foundData in maki.AttachedProducts)
            {
                (int ID, bool) entry = (foundData.ProductId, foundData.TempuraData.hasTempura);

                if (!entriesByProductId.ContainsKey(entry))
                {
                    Entry newEntry = new Entry();
                    newEntry.productId = foundData.ProductId;
                    newEntry.summedQuantity = foundData.Quantity;
                    newEntry.tempuraData = foundData.TempuraData;

                    entriesByProductId.Add(entry, newEntry);
                }
                else
                {
                    // Entry is a class, so the indexer returns the stored instance and += updates
                    // it in place.
                    entriesByProductId[entry].summedQuantity += foundData.Quantity;
                }
            }

            return entriesByProductId.Values;
        }

        public override void Hide()
        {
            if (IsShown)
            {
                base.Hide();
            }
        }

        private class Entry
        {
            public int productId;
            public float summedQuantity;
            public SushiProductTempuraData tempuraData;
        }
    }
}
