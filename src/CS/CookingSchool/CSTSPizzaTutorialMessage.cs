/*
 * Setup element that asks the pizza UI's tutorial message controller to show the configured
 * message, passing forceShow through unchanged.
 */
using CS.GUI;
using Pizza;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSPizzaTutorialMessage : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private bool forceShow;
        [SerializeField]
        private UIPizzaTutorialMessageData messageData;
        
        [ContextMenu("Apply")]
        public void Apply()
        {
            LanleTix.TemporalSingleton<PizzaUI>.Me.TutorialMessageController.RequestShowMessage(messageData, forceShow);
        }
    }
}
