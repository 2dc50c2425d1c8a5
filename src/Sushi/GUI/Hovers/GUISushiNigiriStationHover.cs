/*
 * Mirrors a nigiri creation stand. List element i shows spawn point i, and an assert requires
 * equal counts. Slots whose spawn is not a Nigiri leave their row hidden. If no row was filled,
 * the first row is shown as an empty placeholder.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using LanleTix;

namespace Sushi.GUI.Hovers
{
    public class GUISushiNigiriStationHover : GUIObjectHover
    {
        [SerializeField]
        private List<GUISushiNigiriStationHoverElement> listElements;

        public void Show(NigiriCreationStand nigiriCreationStand)
        {
            gameObject.SetActive(true);

            IReadOnlyList<SpawnPoint> spawnPoints = nigiriCreationStand.SlotSpawnPointManager.SpawnPoints;
            
            Utils.Assert(spawnPoints.Count == listElements.Count);

            listElements.ForEach(x => x.gameObject.SetActive(false));

            SetupRows(spawnPoints, out int numberFilledRows);

            if (numberFilledRows == 0)
            {
                GUISushiNigiriStationHoverElement hoverElement = listElements.First();

                hoverElement.gameObject.SetActive(true);
                hoverElement.SetupForEmpty();
            }
        }

        private void SetupRows(IReadOnlyList<SpawnPoint> slots, out int numberFilledRows)
        {
            numberFilledRows = 0;
            
            for (int i = 0; i < slots.Count; i++)
            {
                // The as cast gives null for an empty slot or a non-nigiri spawn, and those rows
                // stay hidden.
                Nigiri nigiri = slots[i].spawn as Nigiri;

                if (nigiri == null)
                {
                    continue;
                }

                // A rice-only nigiri shows the rice group with no part, so its name and icon come
                // from the group alone. Otherwise the nigiri's own group is used, with the nigiri
                // passed as the part.
                if (nigiri.IsConsideredRiceOnly)
                {
                    ProductGroup productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(nigiri.RiceProductPartStats.productID);
                    listElements[i].SetupForGroup(productGroup, productPart: null);
                }
                else
                {
                    ProductGroup productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(nigiri.stats.productID);
                    listElements[i].SetupForGroup(productGroup, productPart: nigiri);
                }

                listElements[i].gameObject.SetActive(true);
                numberFilledRows++;
            }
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
