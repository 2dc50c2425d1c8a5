/*
 * One row of the pouring hover that shows a poured product and its amount, optionally attached to
 * a target product. A row without TargetProducts is a fluid row whose name and main icon come from
 * the poured product; otherwise the main entry is the target and the poured product gets a small
 * secondary icon. Amounts reach the row through SetMixtureData, UpdateFluidElement or
 * UpdateProductElement, and FadeText stores the tween that the hover kills when it cancels its
 * merge animation.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Baking.GUI.Hovers
{
	public class PouringAutoHoverElement : MonoBehaviour
	{
		[SerializeField]
		protected AutoLocalizedTextMeshProUGUI productName;
		[SerializeField]
		protected Image targetProductIcon;
		[SerializeField]
		protected Image pouredProductIcon;
		[SerializeField]
		private TextMeshProUGUI pouredProductQuantity;
		[SerializeField]
		private CanvasGroup fader;
		
		protected ProductPart displayedProduct;
		private ProductGroup targetProducts;
		private ProductGroup pouredProducts;

		public ProductPart DisplayedProduct => displayedProduct;
		public CanvasGroup Fader => fader;
		public float PouredAmount { get; private set; }

		public ProductGroup TargetProducts
		{
			get => targetProducts;
			protected set
			{
				targetProducts = value;
				if (targetProducts != null)
				{
					SetProductIcon();
					SetProductNameText(targetProducts.id);
				}
			}
		}

		public ProductGroup PouredProducts
		{
			get => pouredProducts;
			protected set
			{
				pouredProducts = value;
				// Set TargetProducts before PouredProducts when both change, as SetData does, so the
				// row shows the right main entry and the poured-product icon only for a target row.
				if (TargetProducts == null)
				{
					targetProductIcon.sprite = pouredProducts.GetIcon();
					SetProductNameText(pouredProducts.id);
					if (pouredProductIcon != null)
						pouredProductIcon.gameObject.SetActive(false);
				}
				else if (pouredProductIcon != null)
				{
					pouredProductIcon.gameObject.SetActive(true);
					pouredProductIcon.sprite = pouredProducts.GetIcon();
				}
			}
		}
		
		protected virtual void SetProductNameText(int id) => productName.text = $"product_{id}";
		protected virtual void SetProductIcon() => targetProductIcon.sprite = targetProducts.GetIcon();

		/// <summary>
		/// Activity is the GameObject's own active flag, which the parent hover uses to pick
		/// reusable pooled rows.
		/// </summary>
		public bool Active => gameObject.activeSelf;
		private bool IsFluidElement =>
			TargetProducts == null;
		public bool IsLooseProduct =>
			PouredProducts.type == ProductType.LooseProduct;

		public Sequence AnimationTween { get; private set; }

		public void Show()
		{
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Clears the displayed product and sets PouredAmount to -1 so that a recycled row starts
		/// without data.
		/// </summary>
		public void Hide()
		{
			gameObject.SetActive(false);
			SetProduct(null);
			PouredAmount = -1f;
		}

		public void SetData(ProductPart targetProduct, int pouredProductId)
		{
			if (targetProduct != null)
			{
				SetProduct(targetProduct);
				TargetProducts = TemporalSingleton<ProductsManager>.Me.GetProductGroup(targetProduct.ID);
			}
			else
			{
				TargetProducts = null;
			}

			PouredProducts = TemporalSingleton<ProductsManager>.Me.GetProductGroup(pouredProductId);
		}

		public void SetFluidData(int pouredProductId)
		{
			PouredAmount = -1f;

			// The poured group is fetched again only when turning a target row into a fluid row or
			// when the product changes; the amount is reset every time.
			if (TargetProducts != null || PouredProducts == null || PouredProducts.id != pouredProductId)
			{
				TargetProducts = null;
				PouredProducts = TemporalSingleton<ProductsManager>.Me.GetProductGroup(pouredProductId);
			}
			
			Show();
		}

		public void SetMixtureData(int mixtureId, float mixtureQuantity)
		{
			PouredProducts = TemporalSingleton<ProductsManager>.Me.GetProductGroup(mixtureId);
			PouredAmount = mixtureQuantity;
			pouredProductQuantity.text = PouredProducts.GetProductCountString(mixtureQuantity);
		}

		public void SetProduct(ProductPart targetProduct)
		{
			displayedProduct = targetProduct;
		}

		/// <summary>
		/// Only target rows recompute their quantity: the stats of the displayed product are
		/// summed, taking every stat when the poured product is the generic mixture and only
		/// matching ids otherwise; a null product gives 0.
		/// </summary>
		public void UpdateProductElement()
		{
			if (!IsFluidElement)
			{
				float newQuantity = 0f;
				if(!displayedProduct.IsNull())
				{
					foreach (var s in displayedProduct.virtualProductPartStats)
					{
						if (PouredProducts.id == Constants.Me.fluidInfos.MixtureID ||
						    s.productID == PouredProducts.id)
						{
							newQuantity += s.quantity;
						}
					}
				}
				
				UpdateFluidElement(newQuantity);
			} 
		}
		
		public void UpdateFluidElement(float amount)
		{
			if (amount < 0)
				amount = 0;
				
			PouredAmount = amount;
			pouredProductQuantity.text = PouredProducts.GetProductCountString(PouredAmount);
		}

		/// <summary>
		/// When both flags are false it returns without creating a sequence, so AnimationTween
		/// keeps the previous tween.
		/// </summary>
		public void FadeText(float value, float duration, bool animateName = true, bool animateQuantity = true)
		{
			if (!animateName && !animateQuantity)
				return;
			
			AnimationTween = DOTween.Sequence();
			if (animateName) AnimationTween.Join(productName.DOFade(value, duration));
			if (animateQuantity) AnimationTween.Join(pouredProductQuantity.DOFade(value, duration));
		}
	}
}
