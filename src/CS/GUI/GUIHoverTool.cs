/*
 * Displays a name and icon for a tool, a dummy movable or a canned product. Update hides the
 * window once the displayed object compares equal to null, as a destroyed Unity object does.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI {
	public class GUIHoverTool : GUIHoverToolBase {
		public AutoLocalizedTextMeshProUGUI toolName;
		public Image toolIcon;

		private Clickable displayed;

		public override void Show(MovableTool tool) {
			gameObject.SetActive(true);
			toolName.text = "tool_" + tool.id;
			Sprite icon;
			Sprite fullIcon;

			PresentationUtils.GetIcon(tool, out icon, out fullIcon);
			toolIcon.enabled = true;
			toolIcon.sprite = icon;

			displayed = tool;
		}

		public override void Show(DummyMovable dummy) {
			gameObject.SetActive(true);
			toolName.text = Localization.Get(dummy);
			Sprite icon;
			Sprite fullIcon;

			PresentationUtils.GetIcon(dummy, out icon, out fullIcon);
			toolIcon.enabled = true;
			toolIcon.sprite = icon;

			displayed = dummy;
		}

		public override void Show(CannedProduct cannedProduct) {
			gameObject.SetActive(true);
			// A canned product shows its empty-can name and sprite rather than the product's.
			this.toolName.text = Localization.Get(cannedProduct.EmptyCanKey);
			this.toolIcon.enabled = true;
			this.toolIcon.sprite = cannedProduct.EmptyCanSprite;
			this.displayed = cannedProduct;
		}

		protected override void Update() {
			base.Update();
			if(displayed == null) {
				Hide();
			}
		}

		
	}
}
