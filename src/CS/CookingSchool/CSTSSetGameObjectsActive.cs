/*
 * Setup step that activates every object in one list and then deactivates every object in the
 * other.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSSetGameObjectsActive : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public GameObject[] gameObjectsToEnable;
        public GameObject[] gameObjectsToDisable;
        
        public void Apply()
        {
            foreach (var g in gameObjectsToEnable)
            {
                g.SetActive(true);
            }
            
            // The disable pass runs second, so an object listed in both arrays ends up inactive.
            foreach (var g in gameObjectsToDisable)
            {
                g.SetActive(false);
            }
        }
    }
}
