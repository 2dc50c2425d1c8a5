/*
 * Outlines every bemar in the kitchen that passes a set of optional filters, and can run at task
 * setup or at its finale, as chosen by AtFinale. Each filter is switched on by its own flag. A
 * bemar must pass every filter that is on: inside the area box, empty, matching insides type,
 * matching contents ID, and placed in a decoration stand.
 */
using Pizza;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace CS.CookingSchool
{
   public class CSTSHighlightBemar : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
   {
      [SerializeField] private bool emptyBemarOnly;
      [SerializeField] private bool requireInsidesType = false;
      [SerializeField] private BemarInsidesType requiredInsidesType;
      [SerializeField] private bool requireConcreteID = false;
      [SerializeField] private int requiredConcreteID;
      [SerializeField] private bool highlightDecorationStandBemarsOnly;
      [SerializeField] private bool atFinale;
      [SerializeField] private bool highlightObjectsInArea;
      [SerializeField] private BoxCollider areaToCheck;
      [SerializeField] private int customOutlineId = 3;
      [SerializeField] private bool outlineActive = true;

      /// <summary>
      /// Exposes the atFinale field through the setup-or-finale interface.
      /// </summary>
      public bool AtFinale => atFinale;

      [ContextMenu("Apply")]
      public void Apply()
      {
         var bemars = Game.KitchenServices?.ObjectContainer?.GetObjects<BemarBase>() ?? new List<BemarBase>();
         foreach (var bemar in bemars)
            TryhighlightBemar(bemar);
      }
      
      private void TryhighlightBemar(BemarBase bemarBase)
      {
         if (IsBemarValidForHighlight(bemarBase) == false)
            return;

         // The custom outline ID is set only for the ShowTutorialOutline call, and the previous ID
         // is put back right after, so the bemar's OutlineID ends unchanged.
         var prevOutlineID = bemarBase.OutlineID;
         bemarBase.OutlineID = customOutlineId;
         bemarBase.ShowTutorialOutline(outlineActive);
         bemarBase.OutlineID = prevOutlineID;
      }

      private bool IsBemarValidForHighlight(BemarBase bemarBase)
      {
         // A null entry from the container is skipped rather than outlined.
         if (bemarBase == null)
            return false;

         // Being outside the area always excludes a bemar. With emptyBemarOnly set, a non-empty
         // bemar is excluded; the type, ID and stand filters are still checked.
         if (highlightObjectsInArea && areaToCheck != null &&
             Utils.IsInside(bemarBase.transform.position, areaToCheck) == false)
            return false;
         else if (emptyBemarOnly && bemarBase.IsEmpty == false)
            return false;
         else if (requireInsidesType == true && bemarBase.BemarContains.CurrentInsidesType != requiredInsidesType)
            return false;
         else if (requireConcreteID == true && bemarBase.BemarContains.CurrentContainsIDToCreate != requiredConcreteID)
            return false;
         else if (highlightDecorationStandBemarsOnly == true && bemarBase.IsInDecorationStand == false)
            return false;

         // Reached only when no filter that is switched on rejected the bemar; with every flag
         // off, all bemars qualify.
         return true;
      }
   }
}
