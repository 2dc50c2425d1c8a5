/*
 * Generates a pizza dough from a recipe ID and volume level through the pizza service. It then
 * places the dough at the override transform, or at this object if none is set, and tags it with a
 * tutorial ID.
 */
using UnityEngine;
using Pizza;

namespace CS.CookingSchool
{
   public  class CSTSCreatePizzaDough: MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private int doughRecipeID;
      [SerializeField] private int volumeLevel;
      [SerializeField] private int createdPizzaDoughUniqueTutorialID;
      [SerializeField] private Transform overriddenCreatePosition;

      [ContextMenu("Apply")]
      public void Apply()
      {
         var createdDough = Game.Services.GetService<Pizza.PizzaService>().PizzaGenerator.GenerateDough(doughRecipeID, volumeLevel, false);
         // An unassigned override falls back to this object's own transform.
         var createPosition = overriddenCreatePosition != null ? overriddenCreatePosition : transform;
         if (createdDough != null)
         {
            createdDough.transform.position = createPosition.position;
            createdDough.transform.rotation = createPosition.rotation;
            createdDough.UniqueTutorialId = createdPizzaDoughUniqueTutorialID;
         }
      }
   }
}
