/*
 * Base MonoBehaviour for one quest line in the UI. It keeps a counter against a target and derives
 * Done from them. Subclasses build the text in ReloadDescription, which writes it to the label
 * through SetDescription after filling in sprites. Awake and OnDestroy call RegisterObject and
 * UnregisterObject, which subclasses extend. The base part links ReloadDescription to language
 * changes. Subclasses set their fields and then call Init, which builds the text one frame later.
 * Show, Hide and completion fade a CanvasGroup with a coroutine on the shared Game.Coroutines
 * runner.
 */
using System.Collections;
using UnityEngine;
using LanleTix;

namespace CS.Quests
{
    public class QuestItem : MonoBehaviour
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI tmproDescription;
        [SerializeField] private GameObject questDoneObjectToDisable;
        [SerializeField] private GameObject questDoneCheckBox;
        [SerializeField] private CanvasGroup fader = null;
        Coroutine faderRoutine = null;
        [SerializeField] private float fadeDuration = 1.0f;
        [SerializeField] private bool ignoreCompletedString = false;

        [SerializeField, ReadOnly] private bool done;
        [SerializeField, ReadOnly] protected int TargetQuantity = 1;
        [SerializeField, ReadOnly] private int counter;
        public bool Done
        {
            get
            {
                return done;
            }
            // Updates both completion objects and, while the line is shown, restarts the fade so a
            // finished line settles at half alpha.
            private set
            {
                done = value;
                questDoneCheckBox.SetActive(done);
                if (questDoneObjectToDisable != null)
                {
                    questDoneObjectToDisable.SetActive(!done);
                }

                if (Visible)
                {
                    if (faderRoutine != null)
                    {
                        Game.Coroutines.StopCoroutine(faderRoutine);
                    }
                    faderRoutine = Game.Coroutines.StartCoroutine(Fade(false));
                }
            }
        }

        public bool Visible { get; protected set; }

        public int Counter {
            get
            {
                return counter;
            }
            // Done is recomputed on every assignment. With TargetQuantity 3, setting 3 marks the
            // quest done and setting 2 afterwards clears Done again.
            protected set
            {
                counter = value;
                Done = counter >= TargetQuantity;
            }
        } 

        protected virtual void RegisterObject()
        {
            Localization.OnLanguageChange += ReloadDescription;
        }

        protected virtual void UnregisterObject()
        {
            Localization.OnLanguageChange -= ReloadDescription;
        }

        /// <summary>
        /// Adds to the counter, one by default, and rebuilds the text in the current language.
        /// </summary>
        protected virtual void UpdateQuest(int value = 1)
        {
            Counter += value;
            ReloadDescription(Localization.language);
        }
        public void SetQuestValue(int value)
        {
            Counter = value;
            ReloadDescription(Localization.language);
        }

        public void FinishQuest()
        {
            Counter = TargetQuantity;
            ReloadDescription(Localization.language);
        }

        protected virtual void ReloadDescription(string description)
        {
            SetDescription(description);
        }

        protected void SetDescription(string description)
        {
            tmproDescription.text = LocalizationHelpers.GetTextFilledWithSprites(description);
        }

        protected string CompleteState(int value = 1, int target = 1)
        {
            if (ignoreCompletedString)
            {
                return string.Empty;
            }
            // Returns " (value/target)" in grey while value is below target, otherwise the
            // localized completion word. With the default arguments (1, 1) it always returns the
            // completion word.
            return (" (" + (value < target ? value + "/" + target : Localization.Get("quest_complete")) + ")").FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Grey]);
        }

        public void SetIgnoreCompleteString(bool value)
        {
            ignoreCompletedString = value;
            ReloadDescription(Localization.language);
        }

        protected void Init()
        {
            // Builds the text on the next frame rather than at once.
            Game.Coroutines.StartWaitForNextFrame(() => ReloadDescription(Localization.language));
        }

        public void Show()
        {
            Visible = true;
            if (faderRoutine != null)
            {
                Game.Coroutines.StopCoroutine(faderRoutine);
            }
            faderRoutine = Game.Coroutines.StartCoroutine(Fade(false));
        }

        public void Hide()
        {
            Visible = false;
            if (faderRoutine != null)
            {
                Game.Coroutines.StopCoroutine(faderRoutine);
            }
            faderRoutine = Game.Coroutines.StartCoroutine(Fade(true));
        }

        /// <summary>
        /// inOut true fades to 0. false fades to 1, or to 0.5 once done, and a finished quest uses
        /// half of fadeDuration.
        /// </summary>
        private IEnumerator Fade(bool inOut)
        {
            float duration = done ? fadeDuration * 0.5f : fadeDuration;
            float timeToEnd = Time.unscaledTime + duration;

            // A missing fader counts as starting from 0, and the loop stops at the first frame
            // where the fader is missing.
            float startAlpha = fader.IsNull() ? 0.0f : fader.alpha;
            float targetAlpha = inOut ? 0.0f : (done ? 0.5f : 1.0f);
            while (Time.unscaledTime < timeToEnd)
            {
                yield return null;

                if (fader.IsNull())
                {
                    break;
                }
                
                // t runs from 1 down to 0 as time passes, so alpha moves from startAlpha to
                // targetAlpha. With a duration of 1 s, half a second in, t is 0.5 and alpha is
                // midway.
                fader.alpha = Mathf.Lerp(targetAlpha, startAlpha, Mathf.Clamp01((timeToEnd - Time.unscaledTime) / duration));
            }

            // Clearing the handle stops a later Show or Hide from stopping a coroutine that has
            // already finished.
            faderRoutine = null;
        }

        protected virtual void Awake()
        {
            RegisterObject();
        }

        protected virtual void Update()
        {

        }

        protected virtual void OnDestroy()
        {
            UnregisterObject();
        }
    }
}
