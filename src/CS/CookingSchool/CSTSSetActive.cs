/*
 * Setup step that activates or deactivates one target GameObject according to desiredState.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSSetActive : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField] GameObject target;
        [SerializeField] bool desiredState;
        
        public void Apply()
        {
            target.SetActive(desiredState);
        }
    }
}
