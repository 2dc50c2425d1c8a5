/*
 * Setup step that switches off breaking on the physics controller of every Container found in the
 * scene when applied.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSSetContainerNotBreakable : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public int containerId;
        
        public void Apply()
        {
            var containers = GameObject.FindObjectsOfType<Container>();
            foreach (var container in containers)
            {
                container.PhysicsController.CanBreak = false;
            }
        }
    }
}
