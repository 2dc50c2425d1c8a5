/*
 * Tells the kitchen GUI's box of stuff which tab to open when applied; skipped if the kitchen GUI
 * or its box is missing.
 */
using CS.GUI;
using UnityEngine;

namespace CS.CookingSchool
{
   public class CSTSBoxOfStuffSetTabOnOpen: MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private int tabIndexToOpen;

      [ContextMenu("Apply")]
      public void Apply()
      {
         if (GUIKitchen.Me != null && GUIKitchen.Me.boxOfStuff != null) 
         {
            GUIKitchen.Me.boxOfStuff.SetTabIndexToOpen(tabIndexToOpen);
         }
      }
   }
}
