/*
 * Fills a stack's hover window with a localized header, a price and an icon taken from the
 * container template. Product stacks also show the product's amount. Update hides the window once
 * HoveredStack becomes null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI {
	/// <summary>
	/// GUI element which represent a Stack aligned by (Gameplay - Server) system.
	/// </summary>
	public class GUIHoverInfoStack : GUIHoverInfoStackBase {
		/// <summary>
		/// Stack being displayed.
		/// </summary>
		[Header("Content info management")]
		[ReadOnly]
		public Stack HoveredStack;

		[SerializeField]
		private Text headerText;

		[SerializeField]
		private Image headerIcon;

		[SerializeField]
		private GUIPriceLabel price;

		[SerializeField]
		private GameObject productBackground;

		[SerializeField]
		private Text productMassText;

		protected override void Update() {
			base.Update();

			if(HoveredStack == null) {
				Hide();
			}
		}

		public override void Show(Stack stack) {
			gameObject.SetActive(true);
			HoveredStack = stack;
			price.ShowPrice(stack);

			(headerText as AutoLocalizedText).text = "container_" + stack.idToCreate;
			Sprite icon, _;
			
			// Any exception while looking up the icon disables the header icon instead of
			// propagating.
			try {
				headerIcon.enabled = true;
				PresentationUtils.GetIcon(
					Game.KitchenServices.ObjectsFactory.GetContainerTemplate(stack.idToCreate, false).GetComponent<Container>(),
					out icon, out _);
				headerIcon.sprite = icon;
			} catch {
				headerIcon.enabled = false;
			}

			// Only product stacks show the amount background and text; other stack types hide it.
			if(stack.type == Stack.StackType.Product) {
				productBackground.SetActive(true);
				var productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(stack.idToCreate);
				if(productGroup.type.Is(ProductType.Liquid) || productGroup.type.Is(ProductType.Spice)) {
					productMassText.text = PresentationUtils.GetProductCountString(productGroup, productGroup.stats.quantity, "", false);
				}
				else {
					productMassText.text = PresentationUtils.GetProductCountString(productGroup, productGroup.stats.quantity, "", false);
				}
			}
			else {
				productBackground.SetActive(false);
			}
		}
	}
}
