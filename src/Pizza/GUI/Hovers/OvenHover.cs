/*
 * Shows a tooltip for a pizza oven that Update refreshes every frame while an oven is held. Each
 * refresh shows the trash warning from the oven's flow manager and sets one label per pizza spot
 * to a localization key for that spot's state.
 */
using System.Collections.Generic;
using CS.GUI;
using UnityEngine;

namespace Pizza.GUI.Hovers
{
    /// <summary>
    /// Tooltip for the pizza oven: one line per oven spot telling whether it is empty or how far
    /// the pizza on it is baked, and a warning while trash blocks the oven.
    /// </summary>
    public class OvenHover : GUIObjectHover
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI headerText;
        [SerializeField] private string headerKey = "pizza_oven";
        [SerializeField] private List<AutoLocalizedTextMeshProUGUI> spotTexts;
        [SerializeField] private GameObject trashWarning;

        private PizzaOvenStand hoveredOven;

        protected override void Update()
        {
            base.Update();

            if (hoveredOven == null)
            {
                Hide();
                return;
            }

            Refresh();
        }

        public void Show(PizzaOvenStand oven)
        {
            gameObject.SetActive(true);
            hoveredOven = oven;
            // headerKey is a localization key, assigned to the auto-localized text.
            headerText.text = headerKey;
            Refresh();
        }

        public override void Hide()
        {
            if (IsShown)
            {
                base.Hide();
            }
            hoveredOven = null;
        }

        private void Refresh()
        {
            PizzaOvenFlowManager flow = hoveredOven.PizzaOvenFlowManager;
            trashWarning.SetActive(flow.InteractionBlockedDueToTrash);

            // Labels past the number of oven spots are hidden; spots beyond the number of labels
            // get no label.
            for (int i = 0; i < spotTexts.Count; i++)
            {
                bool used = i < flow.PizzaSpots.Count;
                spotTexts[i].gameObject.SetActive(used);
                if (used)
                {
                    spotTexts[i].text = SpotStateKey(flow.PizzaSpots[i].CurrentPizza);
                }
            }
        }

        private static string SpotStateKey(PizzaBase pizza)
        {
            if (pizza == null)
                return "pizza_oven_spot_empty";

            var heat = pizza.PizzaHeatTakerComponent;
            // A pizza without a heat component counts as raw; a pizza that is not raw reads as
            // burned or else baked.
            if (heat == null || heat.IsRaw)
                return "pizza_oven_spot_raw";
            return heat.IsBurned ? "pizza_oven_spot_burned" : "pizza_oven_spot_baked";
        }
    }
}
