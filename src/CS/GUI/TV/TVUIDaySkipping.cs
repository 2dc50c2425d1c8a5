/*
 * Runs the TV's time-skip bar: a button whose action depends on the day phase, a countdown to the
 * next in-game hour, and a hint asking the player to pin recipes. TVUI.ToggleSkipTime calls Show
 * or Hide; Show shrinks the recipes viewport and rebinds the button through UpdatePanel, and Hide
 * restores the viewport height recorded in Start. Two coroutines hand control back and forth
 * without end, one showing the hint when nothing is pinned and the other hiding it once something
 * is pinned or service begins.
 */
using System;
using System.Collections;
using System.Linq;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI.TV
{
    public class TVUIDaySkipping : MonoBehaviour
    {
        [SerializeField] TVUI tv;

        [SerializeField] GameObject panel;
        [SerializeField] Button btnSkipTime;
        [SerializeField] AutoLocalizedText text;
        [SerializeField] TMP_Text time;
        [SerializeField] GameObject tvBottomBar;
        [SerializeField] GameObject pinRecipesHint;
        [SerializeField] GameObject clock;
        [SerializeField] RectTransform recipesViewport;
        [SerializeField] int viewportHeightOffset;

        private int defaultHeight;

       

        void Start()
        {
            // Baseline for Show and Hide, so those assume Start has already run.
            defaultHeight = (int)recipesViewport.sizeDelta.y;

            Game.Coroutines.StartCoroutine(ShowPinRecipesHint());
        }

        IEnumerator ShowPinRecipesHint()
        {
            // Due to operator precedence, a null pinned list shows the hint in any phase, while an
            // empty list shows it only outside Serve. If RecipesManager.Me is null, the comparison
            // is false and the wait goes on.
            yield return new WaitUntil(() => RecipesManager.Me?.pinnedRecipeTemplates == null || RecipesManager.Me?.pinnedRecipeTemplates.Count == 0 && dayTime != DayTimeType.Serve);

            if (!pinRecipesHint.IsNull())
            {
                pinRecipesHint.SetActive(true);
            }

            // Hands off to the hiding coroutine, which later restarts this one.
            Game.Coroutines.StartCoroutine(HidePinRecipesHint());

        }
        IEnumerator HidePinRecipesHint()
        {
            yield return new WaitUntil(() => RecipesManager.Me?.pinnedRecipeTemplates != null && RecipesManager.Me?.pinnedRecipeTemplates.Count > 0 || dayTime == DayTimeType.Serve);

            if (!pinRecipesHint.IsNull())
            {
                pinRecipesHint.SetActive(false);
            }

            Game.Coroutines.StartCoroutine(ShowPinRecipesHint());
        }

        /// <summary>
        /// Last phase applied by UpdatePanel; starts at EndDay so the first Show with any other
        /// phase builds the button.
        /// </summary>
        DayTimeType dayTime = DayTimeType.EndDay;
        public void Show(DayTimeType dayTimeType)
        {
            recipesViewport.sizeDelta = new Vector2(recipesViewport.sizeDelta.x, defaultHeight - viewportHeightOffset);

            if (!panel.activeSelf)
            {
                tvBottomBar.SetActive(true);
                panel.SetActive(true);
            }   

            // UpdatePanel returns early for an unchanged phase, so calling Show every time does
            // not stack listeners.
            UpdatePanel(dayTimeType);
        }

        public void Hide()
        {
            recipesViewport.sizeDelta = new Vector2(recipesViewport.sizeDelta.x, defaultHeight);
            if (!panel.activeSelf) { return; }
            tvBottomBar.SetActive(false);
            panel.SetActive(false);
        }

        public void SkipFirstPhase()
        {
            if (Game.CurrentClassicGameService.StandardTime.GetCurrentDayTime == DayTimeType.Preparation)
                Game.CurrentClassicGameService.StandardTime.SkipToNextDayPhase();
        }

        /// <summary>
        /// Ending service early marks the day as skipped, fails every open order, and then advances
        /// the phase, all only if AllConditionsAreMet.
        /// </summary>
        void SkipServePhase()
        {
            if (AllConditionsAreMet())
            {
                EventsManager.Me.DaySkipped = true;

                EndAllRecipes();

                Game.CurrentClassicGameService.StandardTime.SkipToNextDayPhase();
            }
        }

        private static void EndAllRecipes()
        {
            // Iterates over a copy, so the loop stays valid if ending a recipe removes it from
            // currentRecipes.
            foreach (var recipe in RecipesManager.Me.currentRecipes.ToList())
            {
                RecipesManager.Me.EndRecipeWithFailure(recipe, true);
            }
        }

        void SkipLastPhase()
        {

            if (Game.CurrentClassicGameService.StandardTime.GetCurrentDayTime == DayTimeType.Clean)
            {
                Game.CurrentClassicGameService.StandardTime.SkipToNextDayPhase();
                Hide();
            }
        }

        /// <summary>
        /// Skipping is allowed only during Serve, with no critic order open, past the midpoint of
        /// service, and not on a contest day.
        /// </summary>
        public bool AllConditionsAreMet()
        {
            return IsDayStateAppropriate() && !IsCriticEnabled() && IsDayTimeAppropriate() && !IsContestDay();
        }

        bool IsDayStateAppropriate()
        {
            return Game.CurrentClassicGameService.StandardTime.GetCurrentDayTime == DayTimeType.Serve;
        }

        public bool IsCriticEnabled()
        {
            return RecipesManager.Me.currentRecipes.Any(x => x.recipeModifiers.RecipeType == Recipes.OrderType.Critic);
        }

        public bool IsDayTimeAppropriate()
        {
            // Midpoint of service, counted back from the start of Clean: if Clean starts at hour
            // 22 and Serve lasts 10 hours, skipping opens at hour 17.
            var serveDayPhase = Constants.Me.GetDayTypeTimeHour(DayTimeType.Clean) - Constants.Me.GetDayTypeTimeDurationInHours(DayTimeType.Serve) / 2;
            return Game.CurrentClassicGameService.Time.Hour >= serveDayPhase;
        }

        public bool IsContestDay()
        {
            return EventsManager.Me.ContestDay;
        }

        private void UpdatePanel(DayTimeType dayTimeType)
        {
            if (dayTime == dayTimeType) { return; }

            dayTime = dayTimeType;
            // Clears the old phase's action so the button runs only one skip method.
            btnSkipTime.onClick.RemoveAllListeners();

            switch (dayTimeType)
            {
                case DayTimeType.Preparation:
                    EnableClock();
                    PreparePanelButton("time_skip_prep", SkipFirstPhase);
                    break;
                case DayTimeType.Serve:
                    DisableClock();
                    PreparePanelButton("time_skip_serve", SkipServePhase);
                    break;
                default:
                    EnableClock();
                    PreparePanelButton("time_skip_clean", SkipLastPhase);
                    break;
            }
        }

        private void DisableClock()
        {
            if (clock.activeSelf)
            {
                clock.SetActive(false);
            }
        }

        private void PreparePanelButton(string message, UnityEngine.Events.UnityAction action)
        {
            btnSkipTime.onClick.AddListener(action);
            text.text = message;
        }

        private void EnableClock()
        {
            if( !clock.activeSelf) 
            { 
                clock.SetActive(true); 
            }
        }

        private void Update()
        {
            if (!panel.gameObject.activeSelf || Game.CurrentClassicGameService == null) { return; }

            // Real seconds left until the next in-game hour, found by dividing by the time
            // acceleration. At minute 30, second 0 and acceleration 10, the result is 60 * 30 / 10
            // = 180 seconds, shown as 03:00.
            var _time = 60 * (60 - Game.CurrentClassicGameService.StandardTime.Minute) / Game.CurrentClassicGameService.StandardTime.TimeAcceleration;
            _time -= Game.CurrentClassicGameService.StandardTime.Second / Game.CurrentClassicGameService.StandardTime.TimeAcceleration;

            // An infinite result is shown as 00:00. Only the minutes and seconds parts are
            // formatted, so whole hours are not displayed.
            var t = TimeSpan.FromSeconds(float.IsInfinity(_time) ? 0f : _time);
            var timeText = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
            time.text = timeText;
        }
    }
}
