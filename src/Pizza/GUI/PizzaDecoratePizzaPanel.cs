/*
 * Draws the pizza summary of the decoration window: a status sprite for each decoration spot, the
 * sauce row, and one row per distinct topping, with stick scrolling of the rows. Rows are pooled.
 * Show frees every row, then groups the products by ID, and each group claims a row. It reuses a
 * row already bound to that product or a free one, and instantiates a new row only when none is
 * free. Show does nothing until Start has resolved the flow manager.
 */
using System.Collections.Generic;
using System.Linq;
using Baking.GUI.PhoneUI;
using Pizza.Decoration;
using Pizza.GUI.Hovers;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Pizza.GUI
{
    public class PizzaDecoratePizzaPanel : MonoBehaviour
    {
        [SerializeField]
        private float scrollSpeed = 10.0f;

        [SerializeField]
        List<Image> spotImages;
        [SerializeField]
        Sprite noPizzaInSpotSprite;
        [SerializeField]
        Sprite pizzaInSpotSprite;
        [SerializeField]
        Sprite pizzaInCurrentSpotSprite;

        [SerializeField]
        PizzaHoverElement sauceElement;

        [SerializeField]
        PizzaHoverElement productPrefab;
        [SerializeField]
        RectTransform contentTransform;

        [SerializeField]
        Scrollbar scrollbar;
        
        List<PizzaHoverElement> spawnedProducts = new List<PizzaHoverElement>();
        
        PizzaDecorationFlowManager pizzaDecorationFlowManager;

        /// <summary>
        /// Returns the first free pooled row, or else a new prefab instance that is added to the
        /// pool and parented under the scroll content; the pool never shrinks.
        /// </summary>
        PizzaHoverElement FreeRow
        {
            get
            {
                PizzaHoverElement freeRow = spawnedProducts.FirstOrDefault(x => x.IsFree);
                if (freeRow != null)
                {
                    return freeRow;
                }

                freeRow = Instantiate(productPrefab);
                spawnedProducts.Add(freeRow);
                freeRow.transform.SetParent(contentTransform, false);
                return freeRow;
            }
        }
        protected List<PizzaHoverElement> visibleProducts => spawnedProducts.Where(x => x.IsFree == false).ToList();

        void Start()
        {
            pizzaDecorationFlowManager = Game.KitchenServices.ObjectContainer.GetObject<PizzaDecorationFlowManager>();
        }

        private void Update()
        {
            SetIsScrollable();
            // The stick scrolls the rows unless the topping tool is the current input system and
            // the decoration view is the current view at the same time.
            if (scrollbar.isActiveAndEnabled && Game.Input.PhoneScrollable)
            {
                if (!(pizzaDecorationFlowManager.PizzaDecorationViewController.CurrentInputSystem is PizzaDecorationToppingComponent)
                    || !(pizzaDecorationFlowManager.CurrentDecorationView is PizzaDecorationViewController))
                {
                    FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed);
                }
            }
        }

        /// <summary>
        /// This works only with joystick control. The left shoulder toggles PhoneScrollable while a
        /// phone element is pinned, and the action name passed reflects the current state.
        /// </summary>
        void SetIsScrollable()
        {
            if (!Game.Input.JoystickControl)
                return;

            string playerActionName = Game.Input.PhoneScrollable ? "DLC_Pizza_DisableRecipeScrolling" : "DLC_Pizza_EnableRecipeScrolling";
            if (PhoneController.Me?.PinnedElement != null && Game.Input.LeftShoulderButton.GetButtonDown(true, playerActionName))
            {
                Game.Input.PhoneScrollable = !Game.Input.PhoneScrollable;
            }
        }

        public void Show(PizzaBase pizza, PizzaDough dough)
        {
            if (pizzaDecorationFlowManager.IsNull())
            {
                return;
            }

            var spots = pizzaDecorationFlowManager.DecorationSpots;

            // spots is indexed with the same i, so there must be at least as many decoration spots
            // as spot images; the spot holding the shown pizza gets its own sprite.
            for (int i = 0; i < spotImages.Count; i++)
            {
                if (spots[i].CurrentPizza != null)
                {
                    spotImages[i].sprite = (spots[i].CurrentPizza == pizza) ? pizzaInCurrentSpotSprite : pizzaInSpotSprite;
                }
                else
                {
                    spotImages[i].sprite = noPizzaInSpotSprite;
                }
            }

            if (pizza != null && pizza.PizzaIngredientsComponent.PizzaSauceStats != null)
            {
                sauceElement.gameObject.SetActive(true);
                sauceElement.Fill(pizza.PizzaIngredientsComponent.PizzaSauceStats);
            }
            else
            {
                sauceElement.gameObject.SetActive(false);
            }
                
            // Rows are freed before refilling, so rows for products no longer on the pizza stay
            // free after this call.
            ClearWindow();
            PrepareProductsToShow(pizza);
        }
        
        void ClearWindow()
        {
            foreach (var elem in spawnedProducts)
            {
                elem.IsFree = true;
            }
        }

        void PrepareProductsToShow(PizzaBase pizza)
        {
            if (pizza != null)
            {
                // Sums grams per product ID. For example, two pieces of product 5 at 20 and 30
                // grams give 5 → 50, shown as one row with Count 50 and both pieces in its
                // Products list.
                Dictionary<int, float> ProductsPairs = new Dictionary<int, float>();

                foreach (IPizzaDecorationProduct IProduct in pizza.PizzaIngredientsComponent.AttachedProducts)
                {
                    if (!ProductsPairs.ContainsKey(IProduct.ProductID))
                    {
                        ProductsPairs.Add(IProduct.ProductID, 0);
                    }

                    ProductsPairs[IProduct.ProductID] += IProduct.GramsQuantity;
                }

                foreach (KeyValuePair<int, float> product in ProductsPairs)
                {
                    ProductGroup productGroup = ProductsManager.Me.GetProductGroup(product.Key);

                    var list = pizza.PizzaIngredientsComponent.AttachedProducts.Where(p => p.ProductID == product.Key).ToList();
                    
                    PrepareRow(productGroup, product.Value, list);
                }
            }
        }

        void PrepareRow(ProductGroup productGroup, float quantity, List<IPizzaDecorationProduct> list)
        {
            // The whole pool is searched first, free rows included, so a product keeps the same
            // row across refreshes; only otherwise is a free row taken.
            PizzaHoverElement row = spawnedProducts.FirstOrDefault(p => p.ProductID == productGroup.id) ?? FreeRow;
            
            row.IsFree = false;
            row.Count = quantity;
            row.Fill(productGroup);
            row.Products = list;
        }
    }
}
