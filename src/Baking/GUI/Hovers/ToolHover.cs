/*
 * Hover for a tool or a dummy movable: it activates itself and fills in the name and icon. Null
 * input returns early and leaves the hover untouched.
 */
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Baking.GUI.Hovers
{
    public class ToolHover : GUIHoverToolBase
    {
        public AutoLocalizedTextMeshProUGUI toolName;
        public Image toolIcon;

        public override void Show(MovableTool tool)
        {
            if (tool == null)
            {
                return;
            }

            gameObject.SetActive(true);

            // Localization key built from the tool ID; the miniature icon is ignored.
            toolName.text = "tool_" + tool.id;

            PresentationUtils.GetIcon(tool, out Sprite icon, out Sprite miniature);
            toolIcon.sprite = icon;
        }

        public override void Show(DummyMovable dummy)
        {
            if (dummy == null)
            {
                return;
            }

            gameObject.SetActive(true);

            // A dummy supplies its own name through Localization.Get and its own Icon sprite.
            toolName.text = Localization.Get(dummy);
            toolIcon.sprite = dummy.Icon;
        }
    }
}
