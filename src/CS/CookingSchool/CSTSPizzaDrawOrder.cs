/*
 * Starts a pizza order through the pizza service's orders manager, either by order ID or from a
 * custom order template. Both paths pass the known dough and sauce recipes, the IDs of the
 * available products and the rerolled flag.
 */
using Pizza;
using UnityEngine;
using LanleTix;

namespace CS.CookingSchool
{
   public class CSTSPizzaDrawOrder : MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private int orderID;
      [SerializeField] private bool rerolled;
      [SerializeField] private bool useCustomPizzaOrderTemplate;
      [SerializeField] private PizzaOrderTemplate customPizzaOrderTemplate;

      [ContextMenu("Apply")]
      public void Apply()
      {
         // Both managers come from the same service. If the service or either manager is missing,
         // no order is started.
         var pizzaorderManagerService = Game.Services.GetService<PizzaService>()?.OrdersManager;
         var pizzaRecipeManagerService = Game.Services.GetService<PizzaService>()?.RecipesManager;

         if (pizzaorderManagerService == null || pizzaRecipeManagerService == null)
            return;

         // The flag picks the overload: false starts the order from orderID, and true starts it
         // from customPizzaOrderTemplate and ignores orderID.
         if (useCustomPizzaOrderTemplate == false)
            pizzaorderManagerService.StartOrder(orderID,
                                                pizzaRecipeManagerService.GetKnownDoughRecipes(),
                                                pizzaRecipeManagerService.GetKnownSauceRecipes(),
                                                TemporalSingleton<ProductsManager>.Me.GetAvailableProductsIDs(),
                                                rerolled);
         else
            pizzaorderManagerService.StartOrder(customPizzaOrderTemplate,
                                                pizzaRecipeManagerService.GetKnownDoughRecipes(),
                                                pizzaRecipeManagerService.GetKnownSauceRecipes(),
                                                TemporalSingleton<ProductsManager>.Me.GetAvailableProductsIDs(),
                                                rerolled);
      }
   }
}
