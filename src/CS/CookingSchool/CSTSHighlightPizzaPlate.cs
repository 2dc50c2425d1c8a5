/*
 * Outlines the kitchen's pizza plates, optionally only the ones with nothing on them, using a
 * custom outline ID for the duration of each call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CS.CookingSchool
{
   public class CSTSHighlightPizzaPlate: MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private bool emptyPlateOnly;
      [SerializeField] private int customOutlineId = 3;
      [SerializeField] private bool outlineActive = true;

      [ContextMenu("Apply")]
      public void Apply()
      {
         var pizzaPlates = Game.KitchenServices?.ObjectContainer?.GetObjects<PizzaPlate>() ?? new List<PizzaPlate>();
         foreach (var plate in pizzaPlates)
            TryHighlightPizzaPlate(plate);
      }

      private void TryHighlightPizzaPlate(PizzaPlate pizzaPlate)
      {
         if (IsPizzaPlateValidForHighlight(pizzaPlate) == false)
            return;

         // The plate's own outline ID is put back after the call, so the custom ID is used only by
         // this tutorial outline.
         var prevOutlineID = pizzaPlate.OutlineID;
         pizzaPlate.OutlineID = customOutlineId;
         pizzaPlate.ShowTutorialOutline(outlineActive);
         pizzaPlate.OutlineID = prevOutlineID;
      }

      private bool IsPizzaPlateValidForHighlight(PizzaPlate pizzaPlate)
      {
         // Null plates are rejected. With emptyPlateOnly set, a plate whose recursive movables
         // count is above zero is rejected too.
         if (pizzaPlate == null)
            return false;
         else if (emptyPlateOnly == true && pizzaPlate.MovablesRecursive.Count > 0)
            return false;

         return true;
      }
   }
}
