/*
 * A setup step that sets the clickable with switchUniqueId to Mode 1. That clickable must exist
 * and must be a Switch.
 */
using System.Linq;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSChangeSwitchState : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public int switchUniqueId;

        public void Apply()
        {
            (((from x in Object.FindObjectsOfType<Clickable>()
               where x.UniqueTutorialId == switchUniqueId
               select x).ToArray().FirstOrDefault() as Switch)).Mode = 1;
        }
    }
}
