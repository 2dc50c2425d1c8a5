/*
 * Sets whether the kitchen's pizza clock can be clicked: a true clickUnlocked allows clicks and
 * false blocks them.
 */
using Pizza;
using UnityEngine;

namespace CS.CookingSchool
{
   public class CSTSPizzaClockClickLocked: MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private bool clickUnlocked;

      [ContextMenu("Apply")]
      public void Apply()
      {
         var pizzaClock = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaClock>();
         if (pizzaClock != null)
            pizzaClock.CanBeClicked = clickUnlocked;
      }
   }
}
