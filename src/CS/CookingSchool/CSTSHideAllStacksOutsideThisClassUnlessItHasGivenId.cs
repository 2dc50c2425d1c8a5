/*
 * A setup step that deactivates active stacks outside this object's cooking-school class, unless
 * their idToCreate is listed in allowedIds.
 */
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSHideAllStacksOutsideThisClassUnlessItHasGivenId : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public int[] allowedIds;

        public void Apply()
        {
            Stack[] classStacks = base.GetComponentInParent<CookSchoolClass>().GetComponentsInChildren<Stack>();
            foreach (Stack stack in Object.FindObjectsOfType<Stack>())
            {
                // A stack stays if it belongs to the class or has an allowed ID. An empty
                // allowedIds hides every stack outside the class.
                if (!classStacks.Contains(stack) && !allowedIds.Contains(stack.idToCreate))
                {
                    stack.gameObject.SetActive(false);
                }
            }
        }
    }
}
