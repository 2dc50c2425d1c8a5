/*
 * A setup step that deactivates every active stack in the scene that is not a child of the
 * cooking-school class this object belongs to.
 */
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSHideAllStacksOutsideThisClass : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public void Apply()
        {
            // Requires a CookSchoolClass among this object's parents; the stacks under it are the
            // ones kept.
            Stack[] classStacks = base.GetComponentInParent<CookSchoolClass>().GetComponentsInChildren<Stack>();
            foreach (Stack stack in Object.FindObjectsOfType<Stack>())
            {
                if (!classStacks.Contains(stack))
                {
                    stack.gameObject.SetActive(false);
                }
            }
        }
    }
}
