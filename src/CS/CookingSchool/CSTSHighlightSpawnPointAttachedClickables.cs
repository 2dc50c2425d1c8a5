/*
 * Looks up the spawn point tool for each configured ID. If what a spawn point holds is a
 * Clickable, it applies the tutorial outline to it with the custom ID, then restores the
 * clickable's own ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CS.CookingSchool
{
   public class CSTSHighlightSpawnPointAttachedClickables: MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private List<int> spawnPointIDCollection;
      [SerializeField] private int customOutlineId = 3;
      /// <summary>
      /// Defaults to false, so by default false is passed to ShowTutorialOutline, whereas the other
      /// highlight steps default to true.
      /// </summary>
      [SerializeField] private bool outlineActive = false;

      [ContextMenu("Apply")]
      public void Apply()
      {
         foreach (var spawnPointID in spawnPointIDCollection)
            HighlightSpawnPointAttachedClickable(Game.KitchenServices.Tools.FindTool<SpawnPoint>(spawnPointID));
      }

      private void HighlightSpawnPointAttachedClickable(SpawnPoint spawnPoint)
      {
         if (spawnPoint != null)
            if (spawnPoint.spawn is Clickable clickable)
            {
               var prevOutlineID = clickable.OutlineID;
               clickable.OutlineID = customOutlineId;
               clickable.ShowTutorialOutline(outlineActive);
               clickable.OutlineID = prevOutlineID;
            }
      }
   }
}
