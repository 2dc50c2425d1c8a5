using UnityEngine;

namespace CS.CookingSchool
{
    /// <summary>
    /// Hides the UI object of each TV; TVs without one are skipped.
    /// </summary>
    public class CSTSHideTVs : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public void Apply()
        {
            TVDestruction[] array = Object.FindObjectsOfType<TVDestruction>();
            foreach (TVDestruction tVDestruction in array)
            {
                if ((bool)tVDestruction.uiObject)
                {
                    tVDestruction.uiObject.SetActive(false);
                }
            }
        }
    }
}
