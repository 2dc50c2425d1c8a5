/*
 * Assigns the configured order template to the kitchen bell as the order to start, if the kitchen
 * object container holds a bell.
 */
using Pizza;
using UnityEngine;

namespace CS.CookingSchool
{
   public class CSTSPizzaOverrideBellOrder: MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private PizzaOrderTemplate customPizzaOrderTemplate;

      [ContextMenu("Apply")]
      public void Apply()
      {
         var bell = Game.KitchenServices?.ObjectContainer?.GetObject<Bell>();
         if (bell != null)
            bell.OverriddenPizzaorderTemplateToStart = customPizzaOrderTemplate;
      }
   }
}
