/*
 * Hover panel for a raw ingredient, in one of two modes. In the first, a whole Product is shown
 * with a price and no thermal state. In the second, a ProductPart is shown together with optional
 * sibling parts, which feed the thermal, header and taste views. Both public Show overloads set
 * the hovered item first and then call the shared Show, which activates the panel and fills tastes
 * and the grated/sliced/whole availability icons. Update shows the pick-up or buy hint for
 * whatever is currently hovered, and closes the panel when neither a product nor a part is set.
 */
using Baking.GUI.Hovers;
using CS.GUI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using LanleTix;

namespace Pizza.GUI.Hovers
{ 
    public class ProductHover : GUIObjectHover
    {
        [SerializeField] private ProductHoverHeader header;
        [SerializeField] private GUIHoverProductThermalState thermal;
        [SerializeField] private TextMeshProUGUI productSpawnerCountLabel;
        [SerializeField] private GameObject productSpawnerCountPanel;
        [SerializeField] private Scrollbar scrollbar;
        [SerializeField] private Image greenBar;
        [SerializeField] private Image redBar;
        [SerializeField] private ProductHoverTasteView tasteView;
        [SerializeField] private List<Image> propertyIcons;
        [SerializeField] private Color propertyDisabledColor;
        [SerializeField] private Color propertyEnabledColor;
        [SerializeField] private GameObject spiceSizeSelector;
        [SerializeField] private GameObject pricePanel;
        [SerializeField] private TMP_Text priceValue;

        public bool Initialized { get; private set; }
        public int CurrentTabIndex { get; private set; }
        public ProductPart HoveredPart { get; private set; }
        public Product HoveredProduct { get; private set; }
        public List<ProductPart> OtherParts { get; private set; }
        /// <summary>
        /// Must be called after HoveredPart or HoveredProduct is assigned, because both fill
        /// methods read them.
        /// </summary>
        protected void Show()
        {
            gameObject.SetActive(true);
            
            ShowTastes();
            ShowProperties();         
        }

        public void Show(Product product)
        {   
            HoveredPart = null;
            HoveredProduct = product;
            thermal.gameObject.SetActive(false);
            header.SetTrackedProduct(product);
            spiceSizeSelector.SetActive(false);
            // Infinite products show no price; every other product shows its price with no
            // decimals, for example 12.6 shows as "13".
            if (product.IsNot<InfiniteProduct>())
            {
                pricePanel.SetActive(true);
                priceValue.SetText(product.GetPrice().ToString("F0"));
            }
            else
            {
                pricePanel.SetActive(false);
            }
            
            Show();
        }
        
        public void Show(ProductPart pp)
        {
            Show(pp, null);
        }

        /// <summary>
        /// Clears HoveredProduct so that ShowProperties and Update treat the panel as being in part
        /// mode.
        /// </summary>
        public void Show(ProductPart pp, List<ProductPart> others)
        {   
            HoveredPart = pp;
            HoveredProduct = null;
            OtherParts = others;
            thermal.gameObject.SetActive(true);
            thermal.SetTrackedProductPart(pp, others);
            header.SetTrackedProductPart(pp, others);
            spiceSizeSelector.SetActive(false);
            pricePanel.SetActive(false);
            Show();
        }
        
        /// <summary>
        /// Tracking on the header and thermal views is cleared only if the panel was actually
        /// shown.
        /// </summary>
        public override void Hide()
        {
            if(IsShown)
            {
                base.Hide();
                header.SetTrackedProductPart(null, null);
                thermal.SetTrackedProductPart(null, null);
            }   
        }
        
        private void ShowTastes()
        {
            if (HoveredPart != null)
            {
                tasteView.Show(HoveredPart, OtherParts);
            }
        }

        /// <summary>
        /// Tints the three property icons by whether sliced-product data exists for the ID in the
        /// order grated, sliced, whole. propertyIcons therefore needs at least three entries. With
        /// nothing hovered, all three icons are shown disabled.
        /// </summary>
        private void ShowProperties()
        {
            if (HoveredPart != null || HoveredProduct != null)
            {
                var productID = HoveredPart != null ? HoveredPart.ID : HoveredProduct.ID;
                var insidesTypesAvailable = new[]
                {
                    Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(productID, BemarInsidesType.Grated,
                        out var data),
                    Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(productID, BemarInsidesType.Sliced,
                        out var data1),
                    Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(productID, BemarInsidesType.Whole,
                        out var data2)
                };

                for (var i = 0; i < 3; i++)
                {
                    propertyIcons[i].color = insidesTypesAvailable[i] ? propertyEnabledColor : propertyDisabledColor;
                }
            }
            else
            {
                for (var i = 0; i < 3; i++)
                {
                    propertyIcons[i].color = propertyDisabledColor;
                }
            }
        }

        protected override void Update()
        {
            base.Update();
            
            var hovered = Game.KitchenServices.KitchenInput.CurrentHovered;
           
            // Infinite and canned products are tested first, so they always get the pick-up hint.
            // Other products get pick-up in sandbox mode and the buy hint otherwise.
            if(hovered is InfiniteProduct || hovered is CannedProduct)
                Game.Input.LeftClick.ShowUIHint("tut_pickup");
            else if (hovered is Product)
                Game.Input.LeftClick.ShowUIHint(Singleton<GameManager>.Me.IsSandboxMode ? "tut_pickup" : "tut_buyprod");
            
            if(scrollbar.isActiveAndEnabled)
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, 10f, false, true);
            
            // Neither a product nor a part is set, so there is nothing to describe and the panel
            // closes itself.
            if(HoveredProduct == null && HoveredPart == null)
            {
                Hide();
            }
        }
    }

}
