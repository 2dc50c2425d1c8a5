/*
 * A setup step that deactivates the UI object of every TV destruction component in the scene.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSHideTVs : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public void Apply()
        {
            TVDestruction[] tvDestructions = Object.FindObjectsOfType<TVDestruction>();
            foreach (TVDestruction tvDestruction in tvDestructions)
            {
                // Unity's bool conversion skips TVs whose UI object is unassigned or destroyed.
                if ((bool)tvDestruction.uiObject)
                {
                    tvDestruction.uiObject.SetActive(false);
                }
            }
        }
    }
}
