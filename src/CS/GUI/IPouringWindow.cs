/*
 * Pouring window bound to a clickable target and its container. It can be toggled active, shown
 * for a poured product ID with an optional target product, and can report a product.
 */
namespace CS.GUI
{
	using UnityEngine;

	public interface IPouringWindow
	{
		Clickable Target { get; }
		Container TargetContainer { get; }
		bool Visible { get; }

		void SetActive();
		void SetInactive();
		void Show(Clickable target, int pouredProductId, ProductPart targetProduct = null);
		void ReportProduct(ProductPart targetProduct, int pouredProductId);
	}
}
