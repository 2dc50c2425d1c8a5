/*
 * Fills the contest announcement panel when it is enabled. If EventsManager holds a contest to
 * trigger, the header shows the contest's localized name, the message shows an introduction built
 * from that name, and the image shows the contest's representative dish.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.RecipeMenu
{
    public class GUIContestDecision : MonoBehaviour
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI header;
        [SerializeField] private AutoLocalizedTextMeshProUGUI message;
        [SerializeField] private Image dishImage;

        private void OnEnable()
        {
            // With no pending contest, the panel keeps whatever it showed before.
            if (LanleTix.Singleton<EventsManager>.Me.contestToTrigger == null)
            {
                return;
            }

            // Automatic localization is switched off before already-localized text is written into
            // both fields.
            header.LocalizeText = false;
            message.LocalizeText = false;

            var contest = LanleTix.Singleton<EventsManager>.Me.contestToTrigger;

            var name = Localization.Get(Contest.GetLocId(contest.ID));
            header.text = name;

            message.text = Localization.Format("ui_contestIntroduction_1", name);
            
            var dish = contest.GetRepresentativeRecipe();
            // A contest with no representative recipe clears the sprite instead of leaving an old
            // one.
            dishImage.sprite = dish != null ? dish.image : null;
        }


    }
}
