/*
 * Shows a tooltip for a cutter machine. Show sets the header once, while Refresh runs again in
 * every Update, so product, weight, cutting mode and bemar follow the machine's state as it
 * changes. When the machine reference becomes null, Update hides the tooltip and stops refreshing.
 */
using CS.GUI;
using LanleTix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI.Hovers
{
    /// <summary>
    /// Tooltip for the cutting machine: its name, the product inside with its weight against the
    /// machine's limit, the cutting mode and the attached bemar.
    /// </summary>
    public class CutterHover : GUIObjectHover
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI headerText;
        [SerializeField] private Image headerIcon;
        [SerializeField] private GUIHoverWindowElement productRow;
        [SerializeField] private GameObject insertProductsInfo;
        [SerializeField] private TMP_Text weightText;
        [SerializeField] private AutoLocalizedTextMeshProUGUI cuttingModeText;
        [SerializeField] private BemarContainsInfo bemarContainsInfo;

        private CutterMachine hoveredMachine;

        protected override void Update()
        {
            base.Update();

            if (hoveredMachine == null)
            {
                Hide();
                // Returning here keeps Refresh from reading a null machine.
                return;
            }

            Refresh();
        }

        public void Show(CutterMachine cutterMachine)
        {
            gameObject.SetActive(true);
            hoveredMachine = cutterMachine;
            headerText.text = Localization.Get(cutterMachine.LocalizationId);
            headerIcon.sprite = cutterMachine.Icon;
            Refresh();
        }

        public override void Hide()
        {
            if (IsShown)
            {
                base.Hide();
            }
            // Cleared even when the window is not shown.
            hoveredMachine = null;
        }

        private void Refresh()
        {
            // An empty machine shows the insert-products hint in place of the product row and
            // weight.
            bool empty = hoveredMachine.IsEmpty;
            insertProductsInfo.SetActive(empty);
            productRow.gameObject.SetActive(!empty);
            weightText.gameObject.SetActive(!empty);
            if (!empty)
            {
                productRow.IsFree = false;
                productRow.Count = hoveredMachine.CurrentProductGramsWeight;
                productRow.Fill(TemporalSingleton<ProductsManager>.Me.GetProductGroup(hoveredMachine.CurrentProductID));
                // Both weights are rounded to whole grams, so 152.6 of 500 shows as "153/500g".
                weightText.SetText(hoveredMachine.CurrentProductGramsWeight.ToString("F0") + "/" + hoveredMachine.MaximumGramsWeight.ToString("F0") + "g");
            }

            // The cutting mode is a localization key, e.g. "cutter_mode_Sliced".
            cuttingModeText.text = "cutter_mode_" + hoveredMachine.ProductCuttingMode;
            bemarContainsInfo.ShowBemar(hoveredMachine.bemarAttached);
        }
    }
}
