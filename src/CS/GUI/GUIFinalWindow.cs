/*
 * Shows the end-of-order score window, fills its score bars over real time, and lets the player
 * settle a refund before closing. OpenWindow pauses game time, fills the dish and money fields,
 * and starts the ShowDataOverTime coroutine. That coroutine reveals the bars, the fame summary and
 * the buttons, and decides whether a refund choice is pending. Update then maps input to Refund,
 * DontRefund, GuestSuggestion or OK, but only after the animation ends. OK passes the refund
 * choice to the score data, and CloseWindow unpauses time and fires the one-shot closing callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Recipes;
using Recipes.Scoring;
using UnityEngine;
using UnityEngine.UI;
using WI;

namespace CS.GUI
{
    public class GUIFinalWindow : GUIGenericWindow
    {
        /// <summary>
        /// Objects hidden when the game state is exactly PelneLor, in place of the bar, fame and
        /// bottom-panel reset done in other states.
        /// </summary>
        [SerializeField]
        private List<GameObject> disableForPelneLor = new List<GameObject>();

        [SerializeField]
        private Text dishName;

        [SerializeField]
        private Image dishImage;

        [SerializeField]
        private Image refundStateIcon;

        [SerializeField]
        private Image qualityMask;

        [SerializeField]
        private Image realizationMask;

        [SerializeField]
        private Image overallMask;

        [SerializeField]
        private Image specialOrderIcon;

        [SerializeField]
        private CanvasGroup bottomCanvasGroup;

        [SerializeField]
        private Text timeText;

        [SerializeField]
        private Text tipText;

        [SerializeField]
        private Text profitText;

        [SerializeField]
        private Text containerBackText;

        [SerializeField]
        private Text sumText;

        [SerializeField]
        private Text refundComunicateText;

        [SerializeField]
        private Text okText;

        [SerializeField]
        private Button refundButton;

        [SerializeField]
        private Button dontRefundButton;

        [SerializeField]
        private Button guestSuggestionButton;

        [SerializeField]
        private Button okButton;

        [SerializeField]
        private GameObject tutorial;

        [SerializeField]
        private GameObject refundTutorial;

        [SerializeField]
        private Sprite warningIcon;

        [SerializeField]
        private Sprite yesIcon;

        [SerializeField]
        private Sprite noIcon;

        [SerializeField]
        private GUIMistakesV2 mistakesUI;

        [SerializeField]
        private RectTransform moneySummaryGroup;

        [SerializeField]
        private GUIFameSummary fameSummary;

        /// <summary>
        /// Score data of the window's current opening; Refund rewrites its fameDelta and OK
        /// processes it.
        /// </summary>
        private RecipeScoreData recipeHistory;

        public Action OnRefund;

        /// <summary>
        /// Invoked once by CloseWindow and then cleared, so a listener must subscribe again for
        /// each opening.
        /// </summary>
        public Action OnFinalWindowClosing;

        /// <summary>
        /// True while ShowDataOverTime runs its timed reveal; Update ignores all input meanwhile.
        /// </summary>
        private bool isBusyAnimating;

        /// <summary>
        /// False only while a refund choice is pending; in that state Update listens for Refund and
        /// DontRefund and not for OK.
        /// </summary>
        private bool decidedAboutRefunding;
        private bool wantsToRefund;
        private bool bottomButtonsLocked = true;

        /// <summary>
        /// Records that this window paused time, so CloseWindow unpauses only what OpenWindow
        /// paused.
        /// </summary>
        private bool paused;

        private void Update()
        {
            if (isBusyAnimating)
            {
                return;
            }

            if (decidedAboutRefunding)
            {
                // While the suggestions panel is open, Accept must not close the window from under
                // it.
                if (mistakesUI.gameObject.activeSelf) return;
                if (Game.Input.Accept.GetButtonDown())
                {
                    OK();
                }
                else if (Game.Input.Throw.GetButtonDown())
                {
                    GuestSuggestion();
                }
            }
            else
            {
                if (Game.Input.SpecialAction.GetButtonDown())
                {
                    Refund();
                }
                else if (Game.Input.RightClick.GetButtonDown())
                {
                    DontRefund();
                }
                else if (Game.Input.Throw.GetButtonDown())
                {
                    GuestSuggestion();
                }
            }
        }

        public void OpenWindow(RecipeScoreData rh, Recipe r)
        {
            OpenWindow();

            paused = true;
            GameManager.Me.PauseTime();

            recipeHistory = rh;
            wantsToRefund = false;
            
            // A null Recipe leaves the dish name, image and special-order icon as they were.
            if (r)
            {
                (dishName as AutoLocalizedText).text = "recipe_" + r.ID;
                dishImage.sprite = r.image;
                dishImage.enabled = dishImage.sprite != null;
                SpecialOrderIcon.Me.SetSpecialIcon(r, specialOrderIcon, false);
            }

            // The whole money block depends on tipText being assigned; without it, none of these
            // texts are written.
            if (tipText)
            {
                timeText.text = Recipe.TimeToMinuteString(rh.time);
                tipText.text = rh.tip.ToString("F2");
                // Tip is taken out of profit so the skill multiplier scales only the base
                // earnings. With profit 12, tip 2, multiplier 1.5 and container cost 3, profit
                // shows 15.00 and the sum shows 15 + 2 + 3 = 20.00.
                float overall = rh.profit - rh.tip;
                overall *= SkillSystem.TryGetSkillStatic(out BetterCashGrantsFromRecipes betterCashGrant)
                    ? betterCashGrant.GetMultipler()
                    : 1;
                profitText.text = overall.ToString("F2");
                containerBackText.text = rh.containerCost.ToString("F2");
                sumText.text = (overall + rh.tip + rh.containerCost).ToString("F2");
            }

            // The coroutine runs without pausing until its first wait, so its resets and hidden
            // buttons take effect before OpenWindow returns.
            StartCoroutine(ShowDataOverTime(rh));

            // The first-time tutorial appears on the first opening only, because it is marked as
            // raised at once.
            if (!Hintorial.Me.Raised(HintorialType.FinalWindow))
            {
                tutorial.SetActive(true);
                Hintorial.Me.MarkRaised(HintorialType.FinalWindow);
            }
            else
            {
                tutorial.SetActive(false);
            }
        }

        private IEnumerator ShowDataOverTime(RecipeScoreData rh)
        {
            if (fameSummary == null)
            {
                // With no fame summary assigned, nothing is animated and isBusyAnimating stays as
                // it was.
                yield break;
            }

            // HasFlag tests single modes, but the branches below compare the whole state to
            // PelneLor exactly. A combined state therefore takes the normal path.
            if (GameManager.Me.GameState.HasFlag(GameState.Sandbox))
            {
                moneySummaryGroup.gameObject.SetActive(false);
            }

            if (GameManager.Me.GameState.HasFlag(GameState.PelneLor))
            {
                // In PelneLor the suggestions panel opens at once instead of waiting for a
                // button.
                GuestSuggestion();
            }

            isBusyAnimating = true;

            qualityMask.fillAmount = 0;

            if (GameManager.Me.GameState != GameState.PelneLor)
            {
                realizationMask.fillAmount = 0;
                overallMask.fillAmount = 0;

                fameSummary.Reset();
                fameSummary.HideImmediate();

                bottomCanvasGroup.alpha = 0;
                bottomCanvasGroup.interactable = false;
                bottomButtonsLocked = true;
            }
            else
            {
                foreach (var go in disableForPelneLor)
                {
                    go.SetActive(false);
                }
            }

            // This first mistakes call passes component IDs as strings; the second call, after the
            // bars, passes the component objects.
            if (rh.mistakes != null)
            {
                mistakesUI.SetMistakeGUI(rh.mistakes.worstTasteComponent?.ComponentBasicData.ComponentID.ToString(),
                    rh.mistakes.worstTasteComponent?.Worst3Tastes,
                    rh.mistakes.worstTechnicalComponent?.ComponentBasicData.ComponentID.ToString(),
                    rh.mistakes.worstTechnicalComponent?.Worst3Technics,
                    rh.mistakes.worstTemperatureComponent?.ComponentBasicData.ComponentID.ToString(),
                    rh.mistakes.worstTemperatureComponent?.Worst3Temperatures,
                    rh.mistakes.unwantedProductsIDs);
            }

            // Every action button and the refund icon stay hidden until the reveal decides which
            // ones apply.
            refundButton.gameObject.SetActive(false);
            dontRefundButton.gameObject.SetActive(false);
            guestSuggestionButton.gameObject.SetActive(false);
            okButton.gameObject.SetActive(false);
            refundStateIcon.gameObject.SetActive(false);

            // Waits use real time, so they run regardless of Time.timeScale.
            yield return new WaitForSecondsRealtime(0.5f);

            IEnumerator qualityAnimation = FillOverTimeWithConstantUnitSpeed(qualityMask, rh.QualityScore);
            IEnumerator realizationAnimation =
                FillOverTimeWithConstantUnitSpeed(realizationMask, rh.realizationScore);
            // The non-short-circuit | advances both bars each frame. With || the realization bar
            // would stall until the quality bar finished.
            while (qualityAnimation.MoveNext() | realizationAnimation.MoveNext())
            {
                yield return null;
            }

            if (GameManager.Me.GameState != GameState.PelneLor)
            {
                yield return new WaitForSecondsRealtime(0.2f);
                // Stars map to tenths of the bar, so 7 stars fill 0.7; the fill is clamped, so
                // more than 10 stars fill the bar fully.
                yield return StartCoroutine(
                    FillOverTimeWithConstantUnitSpeed(overallMask, rh.stars * 0.1f));

                yield return new WaitForSecondsRealtime(0.4f);
                yield return fameSummary.Show(rh);
            }

            if (rh.mistakes != null)
            {
                mistakesUI.SetMistakeGUI(rh.mistakes.worstTasteComponent, rh.mistakes.worstTechnicalComponent,
                    rh.mistakes.worstTemperatureComponent, rh.mistakes.unwantedProductsIDs);
            }

            if (GameManager.Me.GameState != GameState.PelneLor)
            {
                yield return new WaitForSecondsRealtime(0.1f);
                StartCoroutine(
                    PresentationUtils.ShowCanvasGroupInTime(bottomCanvasGroup,
                        0.2f));
                // A choice is pending only when the perk exists, is unlocked, and the score meets
                // the refund conditions; in every other case the window is treated as already
                // decided.
                if (SkillSystem.TryGetPerkStatic(out Refund refundPerk) && refundPerk.IsUnlock &&
                    rh.refundConditionsFulfilled)
                {
                    decidedAboutRefunding = false;

                    if (!Hintorial.Me.Raised(HintorialType.FinalWindowRefund))
                    {
                        refundTutorial.SetActive(true);
                        Hintorial.Me.MarkRaised(HintorialType.FinalWindowRefund);
                    }
                    else
                    {
                        refundTutorial.SetActive(false);
                    }

                    if (rh.refundNeeded)
                    {
                        refundComunicateText.text = Localization.Get("finalwindow_nothappy");
                    }
                    else
                    {
                        refundComunicateText.text = "";
                    }
                }
                else
                {
                    decidedAboutRefunding = true;
                    refundComunicateText.text = Localization.Get("finalwindow_happy");
                }

                // This uses the out variable from the lookup above. With no perk or a locked perk,
                // the text set above is overwritten: met conditions leave it empty, and otherwise
                // it reads finalwindow_happy.
                if (refundPerk == null || !refundPerk.IsUnlock)
                {
                    ChangeGuestOpinionTextIfRefundPerkIsInactive(rh);
                }

                yield return new WaitForSecondsRealtime(0.1f);
                // bottomButtonsLocked is cleared one short real-time wait after the bottom group
                // starts fading in.
                bottomButtonsLocked = false;

                // When a refund decision is pending, OK stays hidden until Refund or DontRefund is chosen.
                if (!decidedAboutRefunding)
                {
                    refundButton.gameObject.SetActive(true);
                    dontRefundButton.gameObject.SetActive(true);
                }
                else
                {
                    guestSuggestionButton.gameObject.SetActive(true);
                }

                okButton.gameObject.SetActive(decidedAboutRefunding);
                refundStateIcon.gameObject.SetActive(!decidedAboutRefunding);
                // The warning sprite is set in every case but is visible only when a choice is
                // pending; Refund and DontRefund later swap it.
                refundStateIcon.sprite = warningIcon;
            }
            else
            {
                // In exact PelneLor only OK is offered, with no refund step and no bottom-panel
                // fade.
                okButton.gameObject.SetActive(true);
            }

            isBusyAnimating = false;
        }

        public void ChangeGuestOpinionTextIfRefundPerkIsInactive(RecipeScoreData rh)
        {
            if (rh.refundConditionsFulfilled)
            {
                refundComunicateText.text = string.Empty;
            }
            else
            {
                refundComunicateText.text = Localization.Get("finalwindow_happy");
            }
        }

        public override void CloseWindow()
        {
            base.CloseWindow();

            // Closing always ends the checkout flag, whether the window closed through OK or some
            // other path.
            if (CheckoutStand.Me.DuringCheckout)
            {
                CheckoutStand.Me.DuringCheckout = false;
            }

            // OK unpauses and clears paused before calling this, so time is never unpaused twice.
            if (paused)
            {
                GameManager.Me.UnpauseTime();
                paused = false;
            }

            if (OnFinalWindowClosing != null)
            {
                OnFinalWindowClosing();
                OnFinalWindowClosing = null;
            }
        }

        /// <summary>
        /// Writes a signed value in brackets, coloured by sign: 3.5 gives "[+3.5]" in green, -2
        /// gives "[-2]" in red, and 0 gives "[0]" in yellow. The minus sign and decimal format come
        /// from the float's default string conversion.
        /// </summary>
        public static void SetNumberText(Text text, float number)
        {
            if (number > 0)
            {
                text.text = "[+" + number + "]";
                text.color = Color.green;
            }
            else if (number < 0)
            {
                text.text = "[" + number + "]";
                text.color = Color.red;
            }
            else
            {
                text.text = "[0]";
                text.color = Color.yellow;
            }
        }

        /// <summary>
        /// Same sign colouring as SetNumberText without brackets: 3.5 gives "+3.5", -2 gives "-2",
        /// and 0 gives "0".
        /// </summary>
        public static void SetNumberTextWithoutBracket(Text text, float number)
        {
            if (number > 0)
            {
                text.text = "+" + number;
                text.color = Color.green;
            }
            else if (number < 0)
            {
                text.text = number.ToString();
                text.color = Color.red;
            }
            else
            {
                text.text = "0";
                text.color = Color.yellow;
            }
        }

        /// <summary>
        /// Replaces the pending refund choice with OK and the suggestions button once a decision is
        /// made.
        /// </summary>
        private void ActivateOkButton()
        {
            okButton.gameObject.SetActive(true);
            okText.color = GUIKitchen.Me.ActiveTextColor;
            refundButton.gameObject.SetActive(false);
            dontRefundButton.gameObject.SetActive(false);
            guestSuggestionButton.gameObject.SetActive(true);
        }

        public void Refund()
        {
            wantsToRefund = true;
            decidedAboutRefunding = true;
            // CeilToInt rounds toward positive infinity and Abs makes the result a gain. A
            // fameDelta of -5 with a recovery factor of 0.5 gives -2.5, then -2, then +2 fame.
            int recoveryFame = Mathf.Abs(Mathf.CeilToInt(recipeHistory.fameDelta * Constants.Me.FameRecoveryOnRefund));
            PlayerStats.Me.ChangeFame(recoveryFame);
            // fameDelta is overwritten with the recovered amount, so the summary re-shown next and
            // the later Process call see the gain, not the original loss.
            recipeHistory.fameDelta = recoveryFame;
            
            // The summary is reached through the kitchen's finalWindow instance rather than this
            // instance's own field.
            GUIKitchen.Me.finalWindow.fameSummary.Show(recipeHistory);
            
            ActivateOkButton();
            refundStateIcon.sprite = yesIcon;
            if (OnRefund != null)
            {
                OnRefund();
            }
        }

        public void DontRefund()
        {
            wantsToRefund = false;
            decidedAboutRefunding = true;
            ActivateOkButton();
            refundStateIcon.sprite = noIcon;
        }

        public void GuestSuggestion()
        {
            mistakesUI.Show();
        }

        public void OK()
        {
            // If no decision was made or no score data exists, nothing is processed or unpaused
            // here; the window still closes, and CloseWindow unpauses if this window paused time.
            if (decidedAboutRefunding && recipeHistory != null)
            {
                GameManager.Me.UnpauseTime();
                paused = false;
                recipeHistory.Process(wantsToRefund);
                mistakesUI.HideMistakeGUI();
            }
            
            CheckoutStand.Me.ExitCheckout(true);
            GUIKitchen.Me.finalWindow.CloseWindow();
        }

        /// <summary>
        /// Moves the fill at one unit per real second whatever the distance, so 0 to 0.7 takes
        /// about 0.7 s. The first step waits one frame, and the final assignment snaps away any
        /// overshoot. An unchanged target counts as upward, so it takes one frame step and then
        /// snaps back.
        /// </summary>
        private IEnumerator FillOverTimeWithConstantUnitSpeed(Image img, float amount)
        {
            amount = Mathf.Clamp(amount, 0, 1);
            float baseFillValue = img.fillAmount;
            float direction = (amount - baseFillValue >= 0) ? 1 : -1;
            do
            {
                yield return null;
                img.fillAmount += Time.unscaledDeltaTime * direction;
                // Upward fills end by break on reaching the target; downward fills end through the
                // loop condition.
                if (direction > 0 && img.fillAmount >= amount)
                {
                    break;
                }
            } while (!(direction < 0 && img.fillAmount <= amount));

            img.fillAmount = amount;
        }
    }
}
