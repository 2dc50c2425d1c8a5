/*
 * Shows or hides the animated shelter GUI indicator whose UniqueID matches indicatorID when
 * applied as a task setup or finale element. Apply looks the indicator up again on every call,
 * then triggers it with the show flag. Subclasses reuse FindIndicator and TriggerIndicator.
 */
namespace Shelter.Tutorial
{
    using CS.CookingSchool;

    using System.Linq;

    using UnityEngine;

    public class CSTSShelterTriggerUIIndicator : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        public bool AtFinale => this.atFinale;

        [SerializeField]
        protected bool show = true;

        [SerializeField]
        private bool atFinale;

        [SerializeField]
        protected int indicatorID;

        protected GUIShelterAnimatedIndicator indicator;

        public virtual void Apply()
        {
            this.FindIndicator();
            this.TriggerIndicator(this.show);
        }

        protected void FindIndicator()
        {
            // FindObjectsOfTypeAll also returns inactive objects, so a hidden indicator can still
            // be found.
            var allIndicators = Resources.FindObjectsOfTypeAll<GUIShelterAnimatedIndicator>().ToList();
            // Takes the first match, or null if none matches; TriggerIndicator then silently does
            // nothing.
            this.indicator = allIndicators.Find(indicatorData => indicatorData.UniqueID == indicatorID);
        }

        protected void TriggerIndicator(bool state)
        {
            if (this.indicator == null)
                return;

            this.indicator.Trigger(state);
        }
    }
}
