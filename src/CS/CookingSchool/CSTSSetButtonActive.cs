/*
 * Setup step that makes one UI button interactable or not; the button stays visible either way.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    using UnityEngine.UI;
    
    public class CSTSSetButtonActive : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public Button button; 
        public bool on;
        
        public void Apply()
        {
            button.interactable = on;
        }
    }
}
