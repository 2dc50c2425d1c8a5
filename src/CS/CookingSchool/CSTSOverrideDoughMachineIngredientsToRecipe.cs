/*
 * Makes the kitchen's dough machine produce the configured recipe by switching on its override
 * flag and setting the overridden dough ID; does nothing if there is no dough machine.
 */
using Pizza;
using UnityEngine;

namespace CS.CookingSchool
{
   public class CSTSOverrideDoughMachineIngredientsToRecipe : MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private int targetRecipeID;

      [ContextMenu("Apply")]
      public void Apply()
      {
         var doughMachine = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDoughMachine>();
         if (doughMachine != null)
         {
            doughMachine.OverrideCreateDoughID = true;
            doughMachine.OverriddenCreateDoughID = targetRecipeID;
         }
      }
   }
}
