/*
 * Clears the selected caravan element, the player's selected element, or both, in the caravan
 * trade window, as chosen by the two flags. It acts only when GUIShelter and its day summary exist
 * and the day summary's current screen is a GUICaravanTradeWindow; otherwise Apply returns without
 * effect.
 */
using CS.CookingSchool;
using Shelter.GUI;
using Shelter.GUI.CaravanTrade;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterCaravanTradeDeselectSelectedElement : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool atFinale = true;

        [SerializeField]
        private bool deselectCaravanElement;
        [SerializeField]
        private bool deselectPlayerElement;

        public bool AtFinale => atFinale;

        public void Apply()
        {
            if (GUIShelter.Me == null || GUIShelter.Me.DaySummary == null)
                return;

            var caravanTradeWindow = GUIShelter.Me.DaySummary.CurrentScreen as GUICaravanTradeWindow;
            if (caravanTradeWindow != null)
            {
                if(deselectCaravanElement)
                    caravanTradeWindow.DeselectCaravanSelectedElement();
                if(deselectPlayerElement)
                    caravanTradeWindow.DeselectPlayerSelectedElement();
            }
        }
    }
}
