/*
 * A setup or finale step that ends the current day through the day flow service. AtFinale reports
 * the serialized atFinale flag.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSEndDay : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private bool atFinale;

        public bool AtFinale => atFinale;

        public virtual void Apply()
        {
            Game.CurrentGameService.DayFlow.EndDay();
        }
    }
}
