/*
 * Hands its list of communicates to the kitchen GUI's intercom for display when applied. AtFinale
 * can also be set from code to move it between the setup and finale phases.
 */
namespace CS.CookingSchool
{
    using System.Collections.Generic;
    using CS.GUI;
    using UnityEngine;
    
    public class CSTSIntercom : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        public List<IntercomCommunicate> communicates;
        [SerializeField] bool atFinale;
        public bool AtFinale
        {
            get => atFinale;
            set => atFinale = value;
        }

        public void Apply()
        {
            GUIKitchen.Me.intercom.ShowCommunicates(communicates);
        }
    }
}
