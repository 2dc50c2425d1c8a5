/*
 * Renders one row of the pouring window, used in three roles. As a product row, TargetProducts is
 * set and the row sums the poured product over the product parts it lists. As the fluid row,
 * TargetProducts is null. As the mixture row, SetMixtureData sets its amount directly. The
 * property setters refresh icons and the name key. With a target, the name and main icon show the
 * target and the poured product gets a second icon; without one, the poured product takes the main
 * icon and name. pouredAmount is -1 until an amount is set, and it returns to -1 on Hide and
 * SetFluidData.
 */
namespace CS.GUI
{
    using DG.Tweening;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using LanleTix;

    public class GUIPouringWindowElement : MonoBehaviour
    {
        [SerializeField]
        private AutoLocalizedText productName;
        [SerializeField]
        private Image targetProductIcon;
        [SerializeField]
        private Image pouredProductIcon;
        [SerializeField]
        private Text pouredProductQuantity;

        [SerializeField]
        private CanvasGroup fader;

        /// <summary>
        /// -1 marks "no amount yet"; UpdateFluidElement never stores a negative value.
        /// </summary>
        private float pouredAmount = -1f;

        private ProductGroup targetProducts;
        private ProductGroup pouredProducts;

        private List<ProductPart> lstDisplayedProducts = new List<ProductPart>();

        public CanvasGroup Fader => fader;

        public float PouredAmount => pouredAmount;
        public ProductGroup TargetProducts
        {
            get
            {
                return targetProducts;
            }
            private set
            {
                targetProducts = value;

                if (targetProducts != null)
                {
                    targetProductIcon.sprite = PresentationUtils.GetIcon(targetProducts);
                    this.productName.text = "product_" + targetProducts.id;
                }
            }
        }

        public ProductGroup PouredProducts
        {
            get
            {
                return pouredProducts;
            }
            private set
            {
                pouredProducts = value;
                // This setter reads TargetProducts, so SetData and SetFluidData set the target
                // before the poured product.
                if (TargetProducts == null)
                {
                    pouredProductIcon.gameObject.SetActive(false);
                    targetProductIcon.sprite = PresentationUtils.GetIcon(pouredProducts);
                    this.productName.text = "product_" + pouredProducts.id;
                }
                else
                {
                    pouredProductIcon.gameObject.SetActive(true);
                    pouredProductIcon.sprite = PresentationUtils.GetIcon(pouredProducts);
                }
            }
        }

        public bool Active
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

        public bool IsFuildElement => TargetProducts == null;

        public Sequence AnimationTween { get; private set; }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Clears the listed parts and the amount, so a row reused from the pool starts empty.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);

            lstDisplayedProducts.Clear();
            pouredAmount = -1f;
        }

        public void SetData(ProductPart targetProduct, int pouredProductId)
        {
            if (targetProduct != null)
            {
                TargetProducts = ProductsManager.Me.GetProductGroup(targetProduct.ID);
                AddProduct(targetProduct);
            }
            else
            {
                TargetProducts = null;
            }
            
            PouredProducts = ProductsManager.Me.GetProductGroup(pouredProductId);
        }

        public void SetFluidData(int pouredProductId)
        {
            pouredAmount = -1f;

            Show();

            // Reassigns only when the row is not already a fluid row for this product, which
            // avoids refreshing icons on every call.
            if (TargetProducts != null || PouredProducts == null || PouredProducts.id != pouredProductId)
            {
                TargetProducts = null;
                PouredProducts = ProductsManager.Me.GetProductGroup(pouredProductId);
            }
        }

        public void SetMixtureData(int mixtureId, float mixtureQuantity)
        {
            PouredProducts = ProductsManager.Me.GetProductGroup(mixtureId);
            this.pouredAmount = mixtureQuantity;

            pouredProductQuantity.text = PresentationUtils.GetProductCountString(PouredProducts, mixtureQuantity);
        }

        /// <summary>
        /// Ignores null and parts already listed, so reporting the same part repeatedly does not
        /// count it twice.
        /// </summary>
        public void AddProduct(ProductPart targetProduct)
        {
            if (targetProduct != null && !lstDisplayedProducts.Contains(targetProduct))
            {
                lstDisplayedProducts.Add(targetProduct);
            }
        }

        /// <summary>
        /// Fluid-role rows are skipped because the window sets their amount. For a product row, the
        /// poured product's quantity is summed over every listed part, e.g. parts holding 0.4 and
        /// 0.6 give 1.0.
        /// </summary>
        public void UpdateProductElement()
        {
            if (!IsFuildElement)
            {
                float amount = 0f;
                foreach (ProductPart product in lstDisplayedProducts)
                {
                    foreach (ProductPartStats stats in product.virtualProductPartStats)
                    {
                        if (stats.productID == PouredProducts.id)
                        {
                            amount += stats.quantity;
                        }
                    }
                }

                UpdateFluidElement(amount);
            }
        }

        public void UpdateFluidElement(float amount)
        {
            if (amount < 0f) amount = 0f;
            pouredAmount = amount;
            pouredProductQuantity.text = PresentationUtils.GetProductCountString(PouredProducts, pouredAmount);
        }

        /// <summary>
        /// When both flags are false it returns early, leaving AnimationTween as the previous
        /// sequence. Otherwise it builds a new sequence that fades the name and quantity in
        /// parallel.
        /// </summary>
        public void FadeText(float value, float duration, bool animateName = true, bool animateQuantity = true)
        {
            if (!animateName && !animateQuantity) return;

            AnimationTween = DOTween.Sequence();

            if (animateName) AnimationTween.Join(productName.DOFade(value, duration));
            if (animateQuantity) AnimationTween.Join(pouredProductQuantity.DOFade(value, duration));
        }
    }
}
