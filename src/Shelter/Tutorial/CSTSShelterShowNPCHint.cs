/*
 * Shows or hides an NPC hint through the ShelterTutorialController and does nothing when no
 * controller exists. Every configured layout and behaviour field is passed straight to
 * ShowNPCHint. Unlike the plain hint step, no check against the tutorial global data is made here.
 */
using CS.CookingSchool;
using Shelter.GUI;
using UnityEngine;
using LanleTix;

namespace Shelter.Tutorial
{
    public class CSTSShelterShowNPCHint : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool show = true;
        [SerializeField]
        private bool blockInputAndShowSkip = true;

        [SerializeField]
        private GUIShelterNPCHintView.Positioning positioning;
        [SerializeField]
        private bool compactMode;
        [SerializeField]
        private int npcId;
        [SerializeField]
        private string hintMsgID;
        [SerializeField]
        private Vector2 hintOffset;

        [SerializeField]
        private int hideAfterSeconds;

        [SerializeField]
        private bool atfinale = false;
        public bool AtFinale => atfinale;

        /// <summary>
        /// The ContextMenu attribute lets Apply be run from the component's inspector menu.
        /// </summary>
        [ContextMenu("Apply")]
        public void Apply()
        {
            if(TemporalSingleton<ShelterTutorialController>.Me == null)
            {
                return;
            }
            
            if (show)
            {
                TemporalSingleton<ShelterTutorialController>.Me.ShowNPCHint(positioning, compactMode, blockInputAndShowSkip, npcId, hintMsgID, hintOffset, hideAfterSeconds);
            }
            else
            {
                TemporalSingleton<ShelterTutorialController>.Me.HideNPCHint();
            }
        }
    }
}
