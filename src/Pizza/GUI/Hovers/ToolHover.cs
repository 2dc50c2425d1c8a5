/*
 * Fills the tool hover with a name and icon for a held tool or a dummy movable. A tinted custom
 * dough icon appears only for pizza dough that allows a colour change. Dough details show only for
 * dough; every other case clears them.
 */
namespace Pizza.GUI.Hovers
{
    public class ToolHover : CS.GUI.GUIHoverToolBase
    {
        //tool elements
        public AutoLocalizedTextMeshProUGUI toolName;
        public UnityEngine.UI.Image toolIcon;

        [UnityEngine.SerializeField] private PizzaDoughHoverDetails PizzaDoughHoverDetails;
        
        [UnityEngine.SerializeField] private CustomColoredProduct customDoughIcon;

        public override void Show(MovableTool tool)
        {
            if (tool == null)
            {
                return;
            }

            gameObject.SetActive(true);

            // The label gets the "tool_" prefix plus the tool id, not a text produced by
            // Localization.Get as in the dummy overload.
            toolName.text = "tool_" + tool.id;
            
            PresentationUtils.GetIcon(tool, out UnityEngine.Sprite sprite, out UnityEngine.Sprite _);
            toolIcon.sprite = sprite;
            customDoughIcon.SetActive(false, true);

            // Passing null clears any dough details left from an earlier hover.
            PizzaDoughHoverDetails?.Show(null);
        }

        public override void Show(DummyMovable dummy)
        {
            if (dummy == null)
            {
                return;
            }

            gameObject.SetActive(true);
            toolName.text = Localization.Get(dummy);
            toolIcon.sprite = dummy.Icon;

            if (dummy is PizzaDough dough)
            {
                // Dough that can change colour gets the homemade icon for its dough type, tinted
                // with its current colour.
                if (dough.CanChangeDoughColor())
                {
                    customDoughIcon.SetActive(true, true);
                    customDoughIcon.SetIcon(PizzaDoughRecipe.HomemadeIcon(dough.PizzaDoughStats.DoughType));
                    customDoughIcon.SetColor(dough.GetDoughColor());
                }
                else
                {
                    customDoughIcon.SetActive(false, true);
                }
            }
            else
            {
                customDoughIcon.SetActive(false, true);
            }
            
            // The as-cast yields null for any dummy that is not dough, which clears the details
            // panel.
            PizzaDoughHoverDetails?.Show(dummy as PizzaDough);
        }
    }
}
