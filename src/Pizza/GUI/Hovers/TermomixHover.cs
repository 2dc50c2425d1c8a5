/*
 * Hover panel for the sauce machine: it lists the machine's current ingredients as pooled rows
 * and, once a perk is unlocked, previews the sauce those ingredients would make. Show stores the
 * machine, rebuilds the rows, fills the header and bemar info, and sets the empty/non-empty
 * layout. The fold's Refreshing event hides or rebuilds the rows. A repeating timer started in
 * Awake refreshes the sauce preview every 0.1 s, independently of Show. Update handles scrolling
 * and the fold hint, and closes the panel when no machine is set.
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
    public class TermomixHover : GUIObjectHover
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI headerText;
        [SerializeField] private GUIHoverWindowElement productPrefab;
        [SerializeField] private RectTransform contentTransform;
        [SerializeField] private Scrollbar scrollbar;
        [SerializeField] private float scrollSpeed = 10f;
        [SerializeField] protected Image headerShadow;
        [SerializeField] protected Image contentBackground;
        [SerializeField] protected GameObject insertProductsInfo;
        [SerializeField] protected GameObject products;
        [SerializeField] protected GameObject tooglePanel;
        
        [SerializeField] protected GameObject sauceOutput;
        [SerializeField] protected HoverFold fold;
        [SerializeField] private BemarContainsInfo bemarContainsInfo;
        
        [SerializeField] private AutoLocalizedTextMeshProUGUI sauceText;
        [SerializeField] private AutoLocalizedTextMeshProUGUI noSauceText;
        [SerializeField] private Image sauceIcon;
        [SerializeField] private Image noSauceIcon;
        [SerializeField] private CustomColoredProduct customIcon;
        
        
        private List<GUIHoverWindowElement> spawnedProducts = new List<GUIHoverWindowElement>();
        private PizzaSauceMachine HoveredMachine;
        
        /// <summary>
        /// Reuses the first inactive row or instantiates a new one under contentTransform. The pool
        /// only grows.
        /// </summary>
        private GUIHoverWindowElement FreeRow
        {
            get
            {
                GUIHoverWindowElement pizzaHoverElement = spawnedProducts.Find(x => x.IsFree);
                if(pizzaHoverElement != null)
                    return pizzaHoverElement;

                pizzaHoverElement = Instantiate(productPrefab);
                spawnedProducts.Add(pizzaHoverElement);
                pizzaHoverElement.transform.SetParent(contentTransform, false);
                return pizzaHoverElement;
            }
        }
        
        private List<GUIHoverWindowElement> VisibleProducts
        {
            get => spawnedProducts.Where(x => !x.IsFree).ToList();
        }

        /// <summary>
        /// Starts a timer that calls the sauce preview every 0.1 s after an initial 0.1 s delay.
        /// </summary>
        private void Awake()
        {
            InvokeRepeating(nameof(UpdateDoughContainer), 0.1f, 0.1f);
        }
        /// <summary>
        /// The sauce output area is visible only when the perk is unlocked.
        /// </summary>
        private void UpdateDoughContainer()
        {
            var canShow = false;
            if (SkillSystem.TryGetPerkStatic(out PizzaioloEyePizzaPerk perk))
                canShow = perk.IsUnlock;

            sauceOutput.SetActive(canShow);

            // If the pizza service or its recipes manager is unavailable, no branch runs and the
            // preview keeps its previous state.
            if (canShow && HoveredMachine != null)
            {
                if (Game.Services.TryGetService(out PizzaService serv))
                {
                    if (serv.RecipesManager != null)
                    {
                        // Computes the sauce the current ingredients would produce, without
                        // changing them as far as this call shows.
                        var sauce = PizzaHelpers.CreateSauce(HoveredMachine.Container.CurrentIngredients, out var _, false);

                        // A sauce is displayed only if one could be made and the machine is not
                        // empty. Its icon is the recipe icon when a recipe exists, or the custom
                        // icon tinted with the sauce colour.
                        if (sauce != null && !HoveredMachine.IsEmpty)
                        {
                            var recipe = serv.RecipesManager.GetRecipe(PizzaRecipeType.SauceRecipe, sauce.RecipeID);
                            
                            sauceText.gameObject.SetActive(true);
                            noSauceText.gameObject.SetActive(false);
                            sauceIcon.gameObject.SetActive(true);
                            noSauceIcon.gameObject.SetActive(false);
                            if (recipe == null)
                            {
                                customIcon.SetActive(true);
                                customIcon.SetColor(sauce.GetColor());
                            }
                            else
                            {
                                customIcon.SetActive(false);
                                sauceIcon.sprite = recipe.RecipeIcon;
                            }

                            sauceText.text = sauce.LocalizationKey;
                        }
                        else
                        {
                            sauceText.gameObject.SetActive(false);
                            noSauceText.gameObject.SetActive(true);
                            sauceIcon.gameObject.SetActive(false);
                            noSauceIcon.gameObject.SetActive(true);
                            customIcon.SetActive(false, false);
                        }
                        return; 
                    }
                }
            }
            else
            {
                sauceText.gameObject.SetActive(false);
                noSauceText.gameObject.SetActive(true);
                sauceIcon.gameObject.SetActive(false);
                noSauceIcon.gameObject.SetActive(true);
            }
        }
        
        protected override void Update()
        {
            base.Update();

            if(scrollbar.isActiveAndEnabled)
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, false, true);

            if(HoveredMachine == null)
            {
                Hide();
                return;
            }
            
            // The show-more/less hint appears only while the machine contains something, and
            // always uses the pick-mode binding.
            if (!HoveredMachine.Container.IsEmpty)
            {
                string text = fold.Fold ? "DLC_Pizza_hover_show_less" : "DLC_Pizza_hover_show_more";
                
                HandleHoverContentInput(fold.ChangeFold);
                Game.Input.ChangePickMode.ShowUIHint(text);
            }
            
        }
        
        protected virtual void UpdateContainerInfo(PizzaSauceMachine machine)
        {
            headerText.text = Localization.Get(machine.LocalizationID);

            bemarContainsInfo.ShowBemar(machine.CurrentAttachedBemar);
        }

        /// <summary>
        /// Row-dependent layout is set after PrepareProductsToShow, because it counts the rows that
        /// call activates. The content background and toggle panel appear only with rows, and the
        /// header shadow only without them.
        /// </summary>
        public virtual void Show(PizzaSauceMachine machine)
        {
            fold.Refreshing += Fold_Refreshing;
            gameObject.SetActive(true);
            HoveredMachine = machine;
            ClearWindow();
            
            UpdateContainerInfo(machine);
            
            PrepareProductsToShow(machine);
            if(contentBackground != null)
            {
                contentBackground.gameObject.SetActive(VisibleProducts.Count > 0);
            }
            fold.Refresh();
            tooglePanel.SetActive(VisibleProducts.Count > 0);
            headerShadow.gameObject.SetActive(VisibleProducts.Count == 0);
            // An empty machine shows the insert-products prompt instead of the product list.
            insertProductsInfo.SetActive(machine.Container.IsEmpty);
            products.SetActive(!machine.Container.IsEmpty);
            RefreshShowIngredeints(true);
        }

        protected void Fold_Refreshing()
        {
            RefreshShowIngredeints(false);
        }

        /// <summary>
        /// At show time the rows were just built, so expanding skips the rebuild. A later expand
        /// clears the rows and refills them from the machine, and collapsing hides every pooled
        /// row.
        /// </summary>
        protected void RefreshShowIngredeints(bool atShwo)
        {
            if (fold.Fold)
            {
                if (!atShwo)
                {
                    ClearWindow();
                    PrepareProductsToShow(HoveredMachine);
                }
            }
            else
            {
                foreach (var row in spawnedProducts)
                {
                    row.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Rows are released only when shown, but the Refreshing handler is always detached. This
        /// pairs with the subscription that Show adds.
        /// </summary>
        public override void Hide()
        {
            if(IsShown)
            {
                base.Hide();
                ClearWindow();
            }
            fold.Refreshing -= Fold_Refreshing;
        }
        
        protected void ClearWindow()
        {
            foreach (var row in spawnedProducts)
            {
                row.IsFree = true;
            }
        }

        /// <summary>
        /// One row per ingredient entry, whose key is the product ID and whose value is the
        /// quantity. A machine without a container adds no rows.
        /// </summary>
        private void PrepareProductsToShow(PizzaSauceMachine machine)
        {            
            if(machine.Container != null)
            {
                foreach (var product in machine.Container.CurrentIngredients)
                {
                    var id = product.Key;
                    ProductGroup productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(id);
                    PrepareRow(productGroup, product.Value);
                }
            }
        }

        
        
        /// <summary>
        /// Count is assigned before Fill, so the row has its quantity when it is filled.
        /// </summary>
        private void PrepareRow(ProductGroup productGroup, float quantity)
        {
            GUIHoverWindowElement row = FreeRow;
            row.IsFree = false;
            row.Count = quantity;
            row.Fill(productGroup);
        }
    }
}
