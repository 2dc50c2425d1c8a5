/*
 * Makes the kitchen's sauce machine produce the configured recipe by switching on its override
 * flag and setting the overridden sauce ID; does nothing if there is no sauce machine.
 */
using Pizza;
using UnityEngine;

namespace CS.CookingSchool
{
   public class CSTSOverrideSauceMachineIngredientsToRecipe : MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private int targetRecipeID;

      [ContextMenu("Apply")]
      public void Apply()
      {
         var sauceMachine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaSauceMachine>();
         if (sauceMachine != null)
         {
            sauceMachine.OverrideCreateSauceID = true;
            sauceMachine.OverriddenCreateSauceID = targetRecipeID;
         }
      }
   }
}
