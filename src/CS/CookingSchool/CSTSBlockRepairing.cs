/*
 * A setup step that assigns its list of blocked workstand IDs to a static field of the repair
 * mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSBlockRepairing : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public List<int> workstandsToBlock;

        public void Apply()
        {
            // The list reference itself is stored, so later edits to it show through.
            RepairMode.cannotRepairWithID = workstandsToBlock;
        }
    }
}
