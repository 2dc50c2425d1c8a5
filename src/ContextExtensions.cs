/*
 * Two extension helpers. One tests whether a group value matches one member's overlap with a
 * combined flags mask. The other reparents a GameObject together with the bone objects listed on
 * its JointCorrections component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ContextExtensions
{
    /// <summary>
    /// Collects destGroup &amp; key for each defined enum member and checks whether group equals
    /// one of those overlaps. With destGroup = 1|2 and members 1, 2, 4, the list is {1, 2}: group 1
    /// matches, but group 3 matches only if 3 is itself a defined member. A zero destGroup yields
    /// an empty list and false.
    /// </summary>
    public static bool IsGroupCorrect(this ContextObjectsGroups destGroup, ContextObjectsGroups group)
    {
        List<ContextObjectsGroups> keys = new List<ContextObjectsGroups>();
        foreach (ContextObjectsGroups key in System.Enum.GetValues(typeof(ContextObjectsGroups)))
        {
            if (destGroup != 0 && ((int)destGroup & (int)key) != 0)
            {
                keys.Add((ContextObjectsGroups)((int)destGroup & (int)key));
            }
        }
        return keys.Contains(group);
    }

    public static GameObject SetParentWithBones(this GameObject a, Transform parent)
    {
        if(a != null)
        {
            a.transform.SetParent(parent);
            JointCorrections jc = a.GetComponent<JointCorrections>();
            if(jc != null && jc.Bones.Any())
            {
                foreach(GameObject bone in jc.Bones)
                {
                    bone.transform.SetParent(parent);
                }
            }
        }
        return a;
    }
}
