/*
 * Collects the kitchen's cutter machines whose cutting mode equals the configured cut type; a
 * missing kitchen service or object container yields an empty list instead.
 */
using Pizza;
using System.Collections.Generic;
using UnityEngine;

namespace CS.CookingSchool
{
   public class CSTSCutterMachineSetBemarDetachLock : MonoBehaviour, ICookSchoolTaskSetupElement
   {
      [SerializeField] private BemarInsidesType cutType;

      [ContextMenu("Apply")]
      public void Apply()
      {
         var cuttingMachines = Game.KitchenServices?.ObjectContainer?.GetObjects<CutterMachine>(x => x.ProductCuttingMode == cutType) ?? new List<CutterMachine>();
      }
   }
}
