/*
 * Setup step that turns on the UI object of each TVDestruction in the scene.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSShowTVs : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public void Apply()
        {
            var tvs = GameObject.FindObjectsOfType<TVDestruction>();
            foreach (var t in tvs)
            {
                // TVs without a UI object assigned are skipped; Unity's bool check also treats a
                // destroyed object as missing.
                if (t.uiObject)
                {
                    t.uiObject.SetActive(true);
                }
            }
        }
    }
}
