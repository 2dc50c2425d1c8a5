/*
 * Switches the day-five tutorial between disabled, its main quest phase, and a follow-up state.
 * SetData must be called before SetMode, which activates or deactivates the main phase and the
 * trackers. When the main phase ends, the controller unsubscribes and moves itself to Day5Plus,
 * which keeps the trackers running without touching the phase.
 */
using System.Collections.Generic;
using CS.Quests;

namespace Shelter.Tutorial
{
    public class ShelterTutorialDayFiveController
    {
        public DayFiveMode Mode { get; private set; }
        public bool IsActive => Mode == DayFiveMode.Day5 || Mode == DayFiveMode.Day5Plus;

        private List<BaseShelterTutorialTracker> trackers;
        
        private QuestPhase mainPhase;

        public void SetData(QuestPhase day5MainPhase, List<BaseShelterTutorialTracker> trackers)
        {
            this.trackers = trackers;
            mainPhase = day5MainPhase;
        }
        
        public void SetMode(DayFiveMode mode)
        {
            Mode = mode;

            switch (mode)
            {
                case DayFiveMode.Day5:
                    mainPhase.gameObject.SetActive(true);
                    mainPhase.Begin();
                    // The subscription lets the end of the main phase move the mode on to Day5Plus
                    // without an outside call.
                    mainPhase.OnPhaseEnd += OnPhaseEnd;

                    foreach (var tracker in trackers)
                    {
                        // Once the whole tutorial is completed, only trackers flagged
                        // ShouldBeActiveIfTutorialCompleted are switched on; the others are left
                        // as they are.
                        if (!Game.CurrentShelterGameService.Tutorial.Completed || tracker.ShouldBeActiveIfTutorialCompleted)
                        {
                            tracker.SetActive(true);
                        }
                    }
                    break;
                case DayFiveMode.Day5Plus:
                    foreach (var tracker in trackers)
                    {
                        if (!Game.CurrentShelterGameService.Tutorial.Completed || tracker.ShouldBeActiveIfTutorialCompleted)
                        {
                            tracker.SetActive(true);
                        }
                    }
                    break;
                // Any unlisted mode is treated like Disabled.
                case DayFiveMode.Disabled:
                default:
                    mainPhase.gameObject.SetActive(false);

                    foreach (var tracker in trackers)
                    {
                        tracker.SetActive(false);
                    }
                    break;
            }
        }

        private void OnPhaseEnd(QuestPhase phase)
        {
            // Unsubscribes before switching modes, so a later end of the same phase does not
            // trigger this handler again.
            mainPhase.OnPhaseEnd -= OnPhaseEnd;
            SetMode(DayFiveMode.Day5Plus);
        }
    }
}
