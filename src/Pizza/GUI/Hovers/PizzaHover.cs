/*
 * Builds the hover panel for a pizza: a header with name, icon and heat, dough details, an
 * optional sauce line and one row per ingredient type. Show stores the pizza, resets the row pool,
 * fills the header and rows, then syncs with the fold control. Rows come from a pool of
 * PizzaHoverElement instances that are reused by deactivating them rather than destroying them.
 * The fold's Refreshing event drives whether the ingredient rows and sauce are listed or hidden.
 * Update keeps the scrollbar and the show-more/less hint in step, and closes the panel once no
 * pizza is tracked.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using TMPro;

namespace Pizza.GUI.Hovers
{
    public class PizzaHover : GUIObjectHover
    {
        /// <summary>
        /// Size handed to the dough details panel when there is no pizza, so that panel always
        /// receives a concrete size.
        /// </summary>
        private const PizzaSize DefaultPizzaSize = PizzaSize.Big;

        [SerializeField] private AutoLocalizedTextMeshProUGUI headerText;
        [SerializeField] private Image headerIcon;
        [SerializeField] private PizzaHoverElement productPrefab;
        [SerializeField] private RectTransform contentTransform;
        [SerializeField] private Scrollbar scrollbar;
        [SerializeField] private float scrollSpeed = 10f;
        [SerializeField] protected GameObject tooglePanel;
        
        [SerializeField] private Baking.GUI.Hovers.ContainerHoverCakeInfo cakeInfo;
        [SerializeField] private PizzaHoverHeader header;
        [SerializeField] protected HoverFold fold;
        [SerializeField] private PizzaHoverElement sauceElement;
        [SerializeField] private PizzaDoughHoverDetails PizzaDoughHoverDetails;

        [SerializeField] private List<GameObject> toogleWithIngredients = new List<GameObject>();
        
        private List<PizzaHoverElement> spawnedProducts = new List<PizzaHoverElement>();
        protected PizzaBase HoveredPizza;
        
        /// <summary>
        /// Returns the first pooled row whose GameObject is inactive, or instantiates a new one
        /// under contentTransform. Passing false to SetParent keeps the prefab's local layout
        /// instead of its world position. The pool only grows; rows are never destroyed here.
        /// </summary>
        private PizzaHoverElement FreeRow
        {
            get
            {
                PizzaHoverElement pizzaHoverElement = spawnedProducts.FirstOrDefault( x => x.IsFree);
                if(pizzaHoverElement != null)
                    return pizzaHoverElement;

                pizzaHoverElement = Instantiate(productPrefab);
                spawnedProducts.Add(pizzaHoverElement);
                pizzaHoverElement.transform.SetParent(contentTransform, false);
                return pizzaHoverElement;
            }
        }
        
        /// <summary>
        /// Snapshot of the rows currently active in the list, built fresh on each read.
        /// </summary>
        protected List<PizzaHoverElement> visibleProducts
        {
            get => spawnedProducts.Where(x => !x.IsFree).ToList();
        }
        /// <summary>
        /// When the panel is re-enabled while still holding a pizza, it rebuilds its content from
        /// that pizza. It also re-opens the toggle panel if the pizza has toppings.
        /// </summary>
        private void OnEnable()
        {
            if (HoveredPizza.IsNull()) return;
            
            Show(HoveredPizza);

            if (HoveredPizza.PizzaIngredientsComponent.AttachedProducts.Any())
                tooglePanel.SetActive(true);
        }
                
        /// <summary>
        /// Scrolling and input hints run every frame while shown; the fold hint only appears when
        /// the pizza carries attached products.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            
            if(scrollbar.isActiveAndEnabled)
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, false, true);
            
            // Losing the tracked pizza closes the panel on the next frame.
            if(HoveredPizza == null)
            {
                Hide();
                return;
            }
            
            if (HoveredPizza.PizzaIngredientsComponent.AttachedProducts.Count > 0)
            {
                // Fold true means the list is expanded, so the hint offers "show less"; otherwise
                // it offers "show more".
                string text = fold.Fold ? "DLC_Pizza_hover_show_less" : "DLC_Pizza_hover_show_more";
                HandleHoverContentInput(fold.ChangeFold);

                // Joystick players get the hint on the left shoulder button; mouse and keyboard
                // players get it on the pick-mode binding.
                if (Game.Input.JoystickControl)
                    Game.Input.LeftShoulderButton.ShowUIHint(text);
                else
                    Game.Input.ChangePickMode.ShowUIHint(text);
            }
        }
        
        /// <summary>
        /// Tolerates a null pizza: the header text and sprite become null, the icon colour stays
        /// white, and the dough details get false with the default Big size.
        /// </summary>
        private void UpdatePizzaInfo(PizzaBase pizza)
        {
            headerText.text = pizza?.LocalizationKey;
            var color = Color.white;

            headerIcon.sprite = pizza?.GetIcon(out color);
            headerIcon.color = color;
            
            cakeInfo?.Show(PizzaOven.GetPizzaBakeTime(), 0f, 0f);
            
            PizzaDoughHoverDetails.Show(pizza != null, pizza != null ? pizza.PizzaSize : DefaultPizzaSize);
            
        }
        
        /// <summary>
        /// The handler is removed before it is added, so repeated Show calls leave exactly one
        /// Refreshing subscription. HoveredPizza must be assigned before ClearWindow and the
        /// refresh calls, because RefreshShowIngredients reads it.
        /// </summary>
        public virtual void Show(PizzaBase container)
        {
            fold.Refreshing -= Fold_Refreshing;
            fold.Refreshing += Fold_Refreshing;
            gameObject.SetActive(true);
            HoveredPizza = container;
            ClearWindow();
            UpdatePizzaInfo(container);
            PrepareProductsToShow(container);
            
            fold.Refresh();
            tooglePanel.SetActive(HoveredPizza.PizzaIngredientsComponent.AttachedProducts.Any());
            header.SetTrackedPizza(HoveredPizza);
            // Applies the current fold state to the sauce line and rows right after they are
            // built.
            RefreshShowIngredients(true);
        }

        private void Fold_Refreshing()
        {
            RefreshShowIngredients(false);
        }

        /// <summary>
        /// If the list is expanded, shows the sauce row when the pizza has sauce stats, then
        /// rebuilds all ingredient rows from scratch. If it is collapsed, every pooled row and the
        /// sauce row are hidden instead.
        /// </summary>
        private void RefreshShowIngredients(bool atShow)
        {
            if (HoveredPizza != null && HoveredPizza.PizzaIngredientsComponent.PizzaSauceStats != null && fold.Fold)
            {
                sauceElement.gameObject.SetActive(true);
                sauceElement.Fill(HoveredPizza.PizzaIngredientsComponent.PizzaSauceStats);
            }
            else
            {
                sauceElement.gameObject.SetActive(false);
            }

            if (fold.Fold)
            {
                ClearWindow();
                PrepareProductsToShow(HoveredPizza);
            }
            else
            {
                foreach (var row in spawnedProducts)
                {
                    row.gameObject.SetActive(false);
                }

                sauceElement.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Rows are released only when the panel was shown, but the event unsubscription and the
        /// header reset always run.
        /// </summary>
        public override void Hide()
        {
            if(IsShown)
            {
                base.Hide();
                ClearWindow();
            }
            fold.Refreshing -= Fold_Refreshing;
            header.SetTrackedPizza(null);
        }
        
        /// <summary>
        /// Freeing a row deactivates its GameObject, so this both hides and returns every row to
        /// the pool.
        /// </summary>
        private void ClearWindow()
        {
            foreach (var row in spawnedProducts)
            {
                row.IsFree = true;
            }
        }

        private void ToggleIngredientsObjects(bool active) => 
            toogleWithIngredients.ForEach(data => data.SetActive(active));

        private void PrepareProductsToShow(PizzaBase pizza)
        {
            // Sums grams per product ID. For example, three pieces of ID 5 weighing 20, 20 and 30
            // g become a single row showing 70 g.
            var productsData = new Dictionary<int, float>();
            
            foreach (var product in pizza.PizzaIngredientsComponent.AttachedProducts)
            {
                if (!productsData.ContainsKey(product.ProductID))
                    productsData.Add(product.ProductID, 0);
                
                productsData[product.ProductID] += product.GramsQuantity;
            }
            var haveSauce = pizza != null && pizza.PizzaIngredientsComponent.PizzaSauceStats != null; 
            // The extra ingredient objects stay visible when there is at least one product or a
            // sauce.
            ToggleIngredientsObjects(productsData.Count > 0 | haveSauce);
            foreach (var product in productsData)
            {
                var productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(product.Key);
                // Each row also gets the list of individual pieces with that ID, which the row
                // uses to compute its thermal bar.
                PrepareRow(productGroup, product.Value, pizza.PizzaIngredientsComponent.AttachedProducts
                    .Where(p=>p.ProductID == product.Key).ToList());
            }
        }

        /// <summary>
        /// Count is set before Fill because Fill refreshes the row immediately and reads Count for
        /// the quantity text.
        /// </summary>
        private void PrepareRow(ProductGroup productGroup, float quantity, List<IPizzaDecorationProduct> list)
        {
            var row = FreeRow;
            row.IsFree = false;
            row.Count = quantity;
            row.Fill(productGroup);
            row.Products = list;
        }
        
        private void PrepareRow(ProductGroup productGroup)
        {
            var row = FreeRow;
            row.IsFree = false;
            row.Fill(productGroup);
        }
    }
}
