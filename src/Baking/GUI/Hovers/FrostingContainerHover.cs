/*
 * Fills the covering-tool hover for a frosting container, using fields from the base hover. It
 * shows the container's name and icon, its remaining and maximum portions, and the covering it
 * currently holds.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;


namespace Baking.GUI.Hovers
{
    public class FrostingContainerHover : CakeCoveringToolHover
    {
        [SerializeField]
        private TextMeshProUGUI currentUses;
        [SerializeField]
        private TextMeshProUGUI maxUses;

        public void Show(FrostingContainer frostingContainer)
        {
            // A null container returns here before anything is drawn.
            HoveredTool = frostingContainer;
            if (HoveredTool == null) { return; }

            Show();

            toolName.text = $"tool_{HoveredTool.id}";
            toolIcon.sprite = PresentationUtils.GetIcon(frostingContainer);

            currentUses.text = $"{frostingContainer.CurrentPortionCount}";
            // The cast to int truncates toward zero, so for example 4.9 displays as 4.
            maxUses.text = $"{(int)frostingContainer.MaxNumberOfCoverings}";

            // The group and loose-product slots are cleared before the covering lookup fills
            // ProductInTool.
            ProductGroup = null;
            LooseProductInTool = null;

            ProductInTool = Game.Configurations.Baking.CakeCoverings
                .FindCakeCoveringDefinition(frostingContainer.CurrentCoveringDefinitionInstance?.ConfigurationID);
            // Without a covering definition, the product area is hidden and the header shadow is
            // shown instead.
            if (ProductInTool != null)
            {
                headerShadow.SetActive(false);
                productInfoContent.SetActive(true);

                productName.text = ProductInTool.LocID;
                productIcon.sprite = ProductInTool.IconSprite;
            }
            else
            {
                headerShadow.SetActive(true);
                productInfoContent.SetActive(false);
            }
        }
    }
}
