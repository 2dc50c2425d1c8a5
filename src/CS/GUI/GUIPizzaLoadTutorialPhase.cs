/*
 * Supplies the pizza tutorial's settings to the shared load-tutorial window: a fixed save path, a
 * prefix for title keys, and a play-count match against the running tutorial controller.
 */
using LanleTix;

namespace CS.GUI
{
    public class GUIPizzaLoadTutorialPhase : GUILoadTutorialPhase
    {
        protected override string TutorialSavePath
        {
            get { return "/PT"; }
        }

        protected override string TitleLocalizationKeyPrefix
        {
            get { return "SAVE_POINT_"; }
        }

        protected override bool IsCurrentTutorialPlayCounter(int counter)
        {
            return counter == TemporalSingleton<PizzaTutorialController>.Me.CurrentPlayCount;
        }
    }
}
