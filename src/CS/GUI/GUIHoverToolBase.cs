/*
 * Abstract tool hover; the canned-product Show does nothing unless overridden.
 */
namespace CS.GUI {
	public abstract class GUIHoverToolBase : GUIObjectHover {
		public abstract void Show(MovableTool tool);

		public abstract void Show(DummyMovable dummy);
		
		public virtual void Show(CannedProduct cannedProduct) {}
	}
}
