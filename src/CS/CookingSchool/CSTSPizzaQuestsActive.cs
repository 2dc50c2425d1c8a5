/*
 * Switches pizza quests on or off through the pizza service's quests manager; skipped when the
 * service or the manager is missing.
 */
using Pizza;
using UnityEngine;
using LanleTix;

namespace CS.CookingSchool
{
   public class CSTSPizzaQuestsActive : MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private bool questsActive;

      [ContextMenu("Apply")]
      public void Apply()
      {
         var pizzaOrderManagerService = Game.Services.GetService<PizzaService>()?.QuestsManager;

         if (pizzaOrderManagerService != null)
            pizzaOrderManagerService.SetQuestsActive(questsActive);
      }
   }
}
