/*
 * Outlines each pizza on a decoration spot of the kitchen's decoration flow manager, but only if
 * that pizza already has sauce stats; nothing happens without the flow manager.
 */
using Pizza;
using Pizza.Decoration;
using UnityEngine;

namespace CS.CookingSchool
{
   public class CSTSHighlightDecorationPizza: MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private int customOutlineId = 3;
      [SerializeField] private bool outlineActive = true;

      [ContextMenu("Apply")]
      public void Apply()
      {
         var decorationFlow = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
         if (decorationFlow == null)
            return;

         foreach (var spot in decorationFlow.DecorationSpots)
            if (spot.CurrentPizza != null && spot.CurrentPizza.PizzaIngredientsComponent.PizzaSauceStats != null)
            {
               // Swaps in the custom outline ID only for the outline call, then restores the
               // pizza's own ID.
               var prevOutlineID = spot.CurrentPizza.OutlineID;
               spot.CurrentPizza.OutlineID = customOutlineId;
               spot.CurrentPizza.ShowTutorialOutline(outlineActive);
               spot.CurrentPizza.OutlineID = prevOutlineID;
            }
      }
   }
}
