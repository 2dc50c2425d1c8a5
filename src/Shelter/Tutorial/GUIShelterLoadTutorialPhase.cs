/*
 * Shelter version of the tutorial save-point loader, which supplies the save path, the title
 * localization prefix and the play-count test.
 */
using CS.GUI;

namespace Shelter.Tutorial
{
    public class GUIShelterLoadTutorialPhase : GUILoadTutorialPhase
    {
        protected override string TutorialSavePath
        {
            get { return "/ST"; }
        }

        protected override string TitleLocalizationKeyPrefix { get { return "SHELTER_SAVE_POINT_"; } }

        protected override bool IsCurrentTutorialPlayCounter(int counter)
        {
            // When the shelter service or its tutorial is missing, the current count is -1, so
            // only a counter of -1 matches.
            var currentCount = Game.CurrentShelterGameService?.Tutorial?.CurrentPlayCount ?? -1;
            return counter == currentCount;
        }
    }
}
