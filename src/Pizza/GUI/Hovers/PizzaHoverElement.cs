/*
 * Shows one line of the pizza hover: a product group's name, quantity, icon and a baking-heat bar,
 * or alternatively a sauce's name and icon. Whether the row is free is tied to its GameObject
 * being inactive, which is how the owning hover pools rows. After Fill(ProductGroup), Update
 * re-renders the row every frame, so the quantity and the heat average follow the live products in
 * Products.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Pizza.GUI.Hovers
{
    public class PizzaHoverElement : MonoBehaviour
    {
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI productName;
        [SerializeField]
        private TextMeshProUGUI productCount;
        [SerializeField] 
        private GameObject thermalSlider;
        
        [SerializeField]
        private Image icon;
        
        [SerializeField]
        private Image selectedFrame;

        [SerializeField] 
        private Image greenFill;
        
        [SerializeField] 
        private Image redFill;

        [SerializeField] 
        private CustomColoredProduct sauceCustomIcon;
        
        [SerializeField]
        private bool ignoreNotSpiceMultiply;
        
        public List<IPizzaDecorationProduct> Products { get; set; }
        

        private ProductGroup group;
        /// <summary>
        /// Free equals inactive: setting IsFree to false activates the row and setting it to true
        /// hides it.
        /// </summary>
        public bool IsFree { get => !this.gameObject.activeSelf; set => this.gameObject.SetActive(!value); }
        public int ProductID { get; private set; }
        public float Count { get; set; }

        void Awake()
        {
            Count = 0;
        }
        
        /// <summary>
        /// Refresh does nothing until a product group is assigned, so rows filled only with a sauce
        /// are not re-rendered per frame.
        /// </summary>
        void Update()
        {
            Refresh();
        }
        public void Fill(ProductGroup p)
        {
            IsFree = false;
            group = p;
            ProductID = group.id;
            Refresh();
        }

        /// <summary>
        /// A sauce with a known recipe shows the recipe icon. Otherwise the custom icon is tinted
        /// with the sauce's own colour and the icon sprite is left as it was.
        /// </summary>
        public void Fill(PizzaSauceStats sauce)
        {
            var recipe = Game.Services.GetService<PizzaService>().RecipesManager.GetRecipe(PizzaRecipeType.SauceRecipe,sauce.RecipeID);
            if (recipe != null)
            {
                sauceCustomIcon.SetActive(false);
                icon.sprite = recipe.RecipeIcon;
            }
            else
            {
                sauceCustomIcon.SetActive(true);
                sauceCustomIcon.SetColor(sauce.GetColor());
            }
            productName.text = sauce.LocalizationKey;
        }

        /// <summary>
        /// Returns the gram-weighted average of each piece's baking goodness. For example, 100 g at
        /// 50 plus 300 g at 150 gives (5000 + 45000) / 400 = 125. It returns 0 when there are no
        /// pieces.
        /// </summary>
        public float GetThermalGoodness()
        {
            if (Products == null || Products.Count == 0) return 0;
            
            var allThermal = 0f;
            var allQuantity = 0f;
            foreach (var product in Products)
            {
                var thermal = product.GramsQuantity;
                allThermal += product.GetThermalGoodness(GoodnesType.ThermalBaking) * thermal;
                allQuantity += thermal;
            }

            allThermal /= allQuantity;
            return allThermal;
        }

        public void UpdateThermal()
        {
            if (greenFill != null && redFill != null)
            {
                var heat = GetThermalGoodness();
                // Goodness 0–100 fills the green bar, and the part above 100 fills the red bar.
                // For example, 125 gives green 1.0 and red 0.25.
                var fillAmount = Mathf.Clamp(heat, 0f, 100f) * 0.01f;
                var redAmount = Mathf.Clamp(heat - 100f, 0, 100f) * 0.01f;
                greenFill.fillAmount = fillAmount;
                redFill.fillAmount = redAmount;
            }   
        }
        
        public void Refresh()
        {
            if (group != null)
            {      
                productName.gameObject.SetActive(true);
                // The key is only reassigned when it changed, which avoids rewriting the localized
                // text every frame.
                if (productName.text != "product_" + ProductID)
                    productName.text = "product_" + ProductID;
                
               
                // Liquids and spices display a whole-number amount rounded up, so 2.3 shows as 3.
                // Other types pass the raw count.
                if (group.type.Is(ProductType.Liquid) || group.type.Is(ProductType.Spice))
                    productCount.text = group.GetProductCountString(Mathf.Ceil(Count), "", ignoreNotSpiceMultiply);          
                else 
                    productCount.text = group.GetProductCountString(Count, "", ignoreNotSpiceMultiply);

                if (thermalSlider != null)
                {
                    // Spices have no heat bar, and their thermal update is skipped below.
                    thermalSlider.SetActive(!group.type.Is(ProductType.Spice));
                }

                if (icon)
                {
                    icon.sprite = group.icon;
                    icon.enabled = icon.sprite != null;
                }
                
                if(!group.type.Is(ProductType.Spice))
                    UpdateThermal();
            }
        }
    }
}
