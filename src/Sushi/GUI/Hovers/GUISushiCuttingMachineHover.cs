/*
 * Shows a hover window for a cutting machine. Show stores the machine, frees the single product
 * row, and fills the header and the product row from the machine. It also shows either the
 * attached container's contents or a missing-container element. Product and container info are
 * read only on Show, while Update recolours the on/off graphics every frame from IsRunning.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Sushi.GUI.Hovers {
    public class GUISushiCuttingMachineHover : GUIObjectHover {
        [SerializeField]
        AutoLocalizedTextMeshProUGUI headerText;
        [SerializeField]
        Graphic[] graphicsToChangeColorsForOnOff;
        [SerializeField]
        Color onIconColor;
        [SerializeField]
        Color offIconColor;

        [SerializeField]
        GUISushiContainerHoverListElement productListElement;
        [SerializeField]
        GameObject productMissingElement;

        [SerializeField]
        GUISushiCuttingMachineHoverContainerInfo containerInfo;
        [SerializeField]
        GameObject containerMissingElement;

        SushiCuttingMachine cuttingMachine;


        protected override void Update() {
            base.Update();

            Color currentColor = cuttingMachine.IsRunning ? onIconColor : offIconColor;
            foreach (Graphic graphic in graphicsToChangeColorsForOnOff)
                graphic.color = currentColor;
        }

        public void Show(SushiCuttingMachine cuttingMachine) {
            gameObject.SetActive(true);
            this.cuttingMachine = cuttingMachine;
            // Freed before filling so that Fill's assert passes when Show is called again.
            productListElement.IsFree = true;
            UpdateProductsInfo(cuttingMachine);
            UpdateContainerInfo(cuttingMachine.AttachedContainer);
        }

        void UpdateProductsInfo(SushiCuttingMachine cutterMachine) {
            headerText.text = cutterMachine.LocalizationId;

            // The missing element is shown when the machine is empty, and again below when the ID
            // is invalid.
            productMissingElement.SetActive(cutterMachine.IsEmpty);

            if (!cutterMachine.IsEmpty) {
                ProductGroup group = ProductsManager.Me.GetProductGroup(cutterMachine.CurrentProductID);
                if (group != null) {
                    // Grams are converted to kilograms, so 500 becomes 0.5.
                    float weight = cutterMachine.CurrentProductGramsWeight * 0.001f;
                    productListElement.Fill(group, weight);
                }
                else {
                    Debug.LogError("Product with invalid ID in machine");
                    productMissingElement.SetActive(true);
                }
            }
        }

        void UpdateContainerInfo(Container attachedContainer) {

            bool isContainerAttached = attachedContainer != null;
            // Exactly one of the missing element and the info panel is active.
            containerMissingElement.SetActive(!isContainerAttached);
            containerInfo.gameObject.SetActive(isContainerAttached);

            if (isContainerAttached) {
                containerInfo.SetupForContainer(attachedContainer);
            }
        }
    }
}
