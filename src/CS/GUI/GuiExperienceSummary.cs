/*
 * Shows an end-of-day experience summary. On open it takes the last day's history and the player's
 * experience and derives the experience before that day. After fadeInTime it runs two animations
 * side by side: a level bar with an XP counter that steps through each level gained, and reward
 * lines faded in one after another. AnimateButton waits until animatingLevel and animatingRewards
 * are both cleared before fading in the Next button, whose label is chosen from skill-system
 * state. Update lets Accept close the window once the level animation has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using Debug = UnityEngine.Debug;
using WI;

namespace CS.GUI
{
    public class GuiExperienceSummary : GUIGenericWindow
    {
        [Header("GUI Experience Summary"), SerializeField]
        private RectTransform rtPanelParent;

        [Header("Level Bar"), SerializeField] 
        private RectTransform rtLevelBar;
        [SerializeField] private RectTransform rtGreenBar;
        [SerializeField] private RectTransform rtYellowBar;
        [SerializeField] private RectTransform rtBarLeft;
        [SerializeField] private RectTransform rtBarRight;
        [SerializeField] private TextMeshProUGUI tmpLevelValue;
        [SerializeField] private TextMeshProUGUI tmpExpSum;
        [SerializeField] private TextMeshProUGUI tmpCurrentXP;
        [SerializeField] private Text txtSkillPointsValue;
        /// <summary>
        /// Time for the yellow bar to cross the whole bar; partial moves are scaled by the fraction
        /// they cover.
        /// </summary>
        [SerializeField] private float yellowBarMoveDuration = 2f;
        [SerializeField] private CanvasGroup perksAvailableFader;
        [SerializeField] private CanvasGroup decoAvailableFader;
        [SerializeField] private CanvasGroup maxLevelFader;
        
        [Header("Exp Info Area"), SerializeField] 
        private CanvasGroup infoFader;
        [SerializeField] private float objectFadeDuration;
        [SerializeField] GUIExpNameValuePair pDailyFailed;
        [SerializeField] GUIExpNameValuePair pDaily;
        [SerializeField] GUIExpNameValuePair pDishStars;
        [SerializeField] GUIExpNameValuePair pQuests;
        [SerializeField] GUIExpNameValuePair pEvent;
        [SerializeField] GUIExpNameValuePair pContest;
        [SerializeField] GUIExpNameValuePair pFameStar;
        /// <summary>
        /// Built once in a fixed order, which AnimateRewards follows when fading lines in.
        /// </summary>
        List<GUIExpNameValuePair> allExpLines;
        List<GUIExpNameValuePair> AllExpLines
        {
            get
            {
                if (allExpLines == null)
                {
                    allExpLines = new List<GUIExpNameValuePair>
                    {
                        pDailyFailed, pDaily, pDishStars, pQuests, pEvent,
                        pContest, pFameStar
                    };
                }
                return allExpLines;
            }
        }
        [Header("Next Buttons"), SerializeField] 
        private CanvasGroup btnNext;
        [SerializeField] private AutoLocalizedTextMeshProUGUI btnNextLabel;

        
        PlayerStats.DayHistory thisDayHistory;
        /// <summary>
        /// prevExp and currentExp are the player's experience before and after the summarised day.
        /// </summary>
        int prevExp;
        int currentExp;

        /// <summary>
        /// animatingLevel gates both Update and the Next button; animatingRewards gates only the
        /// button.
        /// </summary>
        bool animatingLevel;
        bool animatingRewards;
        bool unlockedDecoration;
        
        /// <summary>
        /// Makes CheckCursor keep the cursor locked and hidden under joystick control while this
        /// window is open.
        /// </summary>
        protected override bool ShouldHideCursorForJoystick => true;

        public override void OpenWindow()
        {
            base.OpenWindow();
            this.StartWindowAnimation();
            Game.KitchenServices.KitchenInput.SetCursor(false, !Game.Input.JoystickControl);
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            // The lines are hidden even when base.CloseWindow returns early, so the next open
            // shows only the lines ShowRewards turns on.
            for (int i = 0; i < AllExpLines.Count; i++)
            {
                AllExpLines[i].Toggle(false);
            }
        }

        void StartWindowAnimation()
        {
            PrepareData();
            // Both flags are set before any coroutine starts, so AnimateButton's wait cannot pass
            // early.
            animatingLevel = animatingRewards = true;
            unlockedDecoration = false;

            // Every fader is reset on each open, because the window is reused from day to day.
            infoFader.alpha = btnNext.alpha = perksAvailableFader.alpha = 
                decoAvailableFader.alpha = maxLevelFader.alpha = 0f;
            
            perksAvailableFader.gameObject.SetActive(false);
            decoAvailableFader.gameObject.SetActive(false);
            maxLevelFader.gameObject.SetActive(false);
            btnNext.interactable = false;

            SetCurrentXP(prevExp);
            // Sums every experience entry of the day; e.g. entries of 50 and 30 show "+80".
            tmpExpSum.SetText("+" + thisDayHistory.dailyExp.Values.Sum() + " " + Localization.Get("ui_xp"));
            // Passing the same level twice shows 0 until AnimateLevelBar raises the new level.
            SetCurrentSkillPoints(thisDayHistory.playerExperienceLevel, thisDayHistory.playerExperienceLevel);
            InitLevelBar();
            
            // Priority order: perk points first, then skill points with at least one accessible
            // skill, then the recipe-unlock window, otherwise the next day.
            btnNextLabel.text = Localization.Get(TemporalSingleton<SkillSystem>.Me.PerkPoints > 0
                ? "ui_choose_perk" : TemporalSingleton<SkillSystem>.Me.SkillPoints > 0 &&
                TemporalSingleton<SkillSystem>.Me.GetAllAccessibleSkills().Count > 0 ? "ui_choose_skills" : 
                    TemporalSingleton<UnlockRecipeAtEndDayManager>.Me.ShouldShowWindow() ? "ui_choose_recipes" : "ui_next_day"
                ) + Singleton<TextIconsBank>.Me.textIconArrow;
            
            // Both are delayed by fadeInTime so they begin once the window's own fade has had time
            // to run.
            Game.Coroutines.StartWaitForSeconds(() => ShowLevel(), fadeInTime);
            Game.Coroutines.StartWaitForSeconds(() => ShowRewards(), fadeInTime);
            Game.Coroutines.StartCoroutine(AnimateButton());
        }

        void PrepareData()
        {
            // Last() throws on an empty sequence, so at least one day must be recorded before
            // opening.
            thisDayHistory = PlayerStats.Me.dayHistory.Last();
            currentExp = PlayerStats.Me.experience;
            // E.g. experience 1200 with 300 earned today gives prevExp 900.
            prevExp = currentExp - thisDayHistory.dailyExp.Values.Sum();
        }

        void ShowLevel()
        {
            Game.Coroutines.StartCoroutine(AnimateLevelBar());
            Game.Coroutines.StartCoroutine(AnimateCurrentXP());
        }

        void InitLevelBar()
        {
            int startLevel = thisDayHistory.playerExperienceLevel;
            Game.Coroutines.StartWaitForEndOfFrame(() => tmpLevelValue.SetText(startLevel.ToString()));
            // Maps the level fraction onto the x range between the two markers; e.g. left -200,
            // right 200 and fraction 0.25 give -100.
            float xpPercentForStartingLevel = Mathf.Lerp(rtBarLeft.localPosition.x, rtBarRight.localPosition.x, GetBarPercentForLevel(startLevel, true));

            rtGreenBar.localPosition = new Vector3(xpPercentForStartingLevel, rtGreenBar.localPosition.y);
            // The yellow bar starts on the green one and moves ahead of it, showing the gain.
            rtYellowBar.localPosition = rtGreenBar.localPosition;
        }

        IEnumerator AnimateLevelBar()
        {
            int startLevel = thisDayHistory.playerExperienceLevel;
            int endLevel = PlayerStats.Me.expLevel;

            float duration = 0f;
            CheckIfUnlockedDecoration(startLevel, endLevel);
            
            // One pass per level gained. Because prevExp lies below every later level's minimum,
            // InverseLerp gives 0 for those levels; e.g. with a 2 s duration and a start at 25%,
            // the first pass takes 1.5 s and each later pass takes 2 s.
            for (int i = startLevel; i < endLevel; i++)
            {
                duration = yellowBarMoveDuration * (1f - GetBarPercentForLevel(i, true));
                rtYellowBar.DOLocalMoveX(rtBarRight.localPosition.x, duration).SetEase(Ease.Linear);
                
                // The extra 0.05 s lets the tween finish before the bars snap back to the left.
                yield return new WaitForSeconds(duration + 0.05f);

                rtGreenBar.localPosition = rtBarLeft.localPosition;
                rtYellowBar.localPosition = rtBarLeft.localPosition;
                tmpLevelValue.SetText((i + 1).ToString());
                SetCurrentSkillPoints(startLevel, i + 1);
            }
            
            // Final partial fill to currentExp within endLevel. At the last level there is no next
            // threshold, so the fraction is 1 and the bar fills completely.
            float xpPercentForEndingLevel = Mathf.Lerp(rtBarLeft.localPosition.x, rtBarRight.localPosition.x, GetBarPercentForLevel(endLevel, false));
            duration = yellowBarMoveDuration * GetBarPercentForLevel(endLevel, false);
            rtYellowBar.DOLocalMoveX(xpPercentForEndingLevel, duration);
            yield return new WaitForSeconds(duration);
            if (TemporalSingleton<SkillSystem>.Me.PerkPoints > 0)
            {
                perksAvailableFader.gameObject.SetActive(true);
                perksAvailableFader.DOFade(1, objectFadeDuration);
            }
            
            if (unlockedDecoration)
            {
                decoAvailableFader.gameObject.SetActive(true);
                decoAvailableFader.DOFade(1, objectFadeDuration);
            }

            // Maximum level means equal to the Level of the last threshold entry.
            if (endLevel == Constants.Me.ExperienceLevelsThreshold.Last().Level)
            {
                maxLevelFader.gameObject.SetActive(true);
                maxLevelFader.DOFade(1, objectFadeDuration);    
            }
            
            // From here Update accepts Accept, and the button can appear once the rewards are
            // done.
            animatingLevel = false;
        }

        void CheckIfUnlockedDecoration(int startLevel, int endLevel)
        {
            // Indexes the threshold list directly by level number, so entry i must describe level
            // i. Only levels above the start level are checked.
            for (int i = startLevel + 1; i <= endLevel; i++)
            {
                unlockedDecoration |= Constants.Me.ExperienceLevelsThreshold[i].UnlockDecoration;
            }
        }

        /// <summary>
        /// Follows the bar's timing, with the same per-level durations plus 0.05 s, so the counter
        /// and the bar stay in step.
        /// </summary>
        IEnumerator AnimateCurrentXP()
        {
            int firstLevel = thisDayHistory.playerExperienceLevel;
            int endLevel = PlayerStats.Me.expLevel;

            float duration;
            float exp = prevExp;
            float tempExp;

            tempExp = prevExp;

            for (int i = firstLevel; i < endLevel; i++)
            {
                duration = yellowBarMoveDuration * (1f - GetBarPercentForLevel(i, true)) + 0.05f;
                float startTime = Time.time;
                
                // The first threshold above the running value, i.e. the minimum experience of the
                // next level.
                Constants.LevelsInfo found = Constants.Me.ExperienceLevelsThreshold.FirstOrDefault(x => x.LevelMinExp > exp);
                float targetExp = found.LevelMinExp;

                while (Time.time < startTime + duration)
                {
                    yield return null;
                    // Yields first, so each interpolated value is set one frame later; the
                    // fraction grows from 0 towards 1 over the duration.
                    exp = Mathf.Lerp(tempExp, targetExp, (Time.time - startTime) / duration);
                    SetCurrentXP(exp);
                }

                // Snaps to the threshold so the next level interpolates from exactly its minimum.
                exp = targetExp;
                tempExp = exp;
            }
            
            duration = yellowBarMoveDuration * GetBarPercentForLevel(endLevel, false);
            var finalStartTime = Time.time;
            while (Time.time < finalStartTime + duration)
            {
                yield return null;
                exp = Mathf.Lerp(tempExp, currentExp, (Time.time - finalStartTime) / duration);
                SetCurrentXP(exp);
            }

            // Sets the exact final value, because the loop can stop just short of it.
            SetCurrentXP(currentExp);
        }

        void ShowRewards()
        {
            ShowRewardFor(pDaily, PlayerStats.ExperienceType.Daily);
            ShowRewardFor(pDishStars, PlayerStats.ExperienceType.Dish_Stars);
            ShowRewardFor(pQuests, PlayerStats.ExperienceType.Quest);
            ShowRewardFor(pEvent, PlayerStats.ExperienceType.Event);
            ShowRewardFor(pContest, PlayerStats.ExperienceType.Contest);
            ShowRewardFor(pFameStar, PlayerStats.ExperienceType.Fame);

            // With no Daily entry, the failed line is shown instead of a Daily reward.
            if (!thisDayHistory.dailyExp.ContainsKey(PlayerStats.ExperienceType.Daily))
            {
                ShowDailyRewardFailed();
            }

            // Reward lines start fading in only after the info area has finished fading in.
            infoFader.DOFade(1, objectFadeDuration).OnComplete(() => Game.Coroutines.StartCoroutine(AnimateRewards()));
        }

        void ShowRewardFor(GUIExpNameValuePair pair, PlayerStats.ExperienceType expType)
        {
            // Only experience types present in the day's dictionary get a visible line.
            if (thisDayHistory.dailyExp.ContainsKey(expType))
            {
                pair.Toggle(true);
                pair.SetData(thisDayHistory.dailyExp[expType]);
            }
        }

        void ShowDailyRewardFailed()
        {
            pDailyFailed.Toggle(true);
        }

        IEnumerator AnimateRewards()
        {
            // Strictly one line after another: each waits until its line reports Visible before
            // the next one starts.
            foreach (var entry in AllExpLines.Where(x => x.Active))
            {
                entry.FadeIn();
                yield return new WaitUntil(() => entry.Visible);    
            }
            
            animatingRewards = false;
        }

        IEnumerator AnimateButton()
        {
            yield return new WaitUntil(() => !animatingLevel && !animatingRewards);
            btnNext.DOFade(1, objectFadeDuration).SetEase(Ease.Linear).OnComplete(() => btnNext.interactable = true);
        }

        float GetBarPercentForLevel(int level, bool usePrevExp)
        {
            // Fraction of a level: e.g. level minimum 100, next 300 and experience 150 give 0.25,
            // clamped to 0..1. With no next level it returns 1.
            float currentLevel = Constants.Me.ExperienceLevelsThreshold.FirstOrDefault(x => x.Level == level).LevelMinExp;
            float nextLevel = Constants.Me.ExperienceLevelsThreshold.Last().LevelMinExp;
            float ret = 1f;
            
            Constants.LevelsInfo nextLevelObject = Constants.Me.ExperienceLevelsThreshold.FirstOrDefault(x => x.Level == level + 1);
            if (nextLevelObject != null)
            {
                nextLevel = nextLevelObject.LevelMinExp;
                ret = usePrevExp ? Mathf.InverseLerp(currentLevel, nextLevel, prevExp) : Mathf.InverseLerp(currentLevel, nextLevel, currentExp);
            }

            return ret;
        }
        
        void SetCurrentXP(float XP)
        {
            // The shown target is the next threshold above XP, or the last threshold once XP has
            // reached it; e.g. 150 with thresholds 100 and 300 shows "150/300".
            Constants.LevelsInfo nextLevel = 
                Constants.Me.ExperienceLevelsThreshold.FirstOrDefault(x => x.LevelMinExp > XP);
            if (nextLevel == null)
            {
                nextLevel = Constants.Me.ExperienceLevelsThreshold.Last();
            }
            
            float currentLevelXP = nextLevel.LevelMinExp;
            tmpCurrentXP.SetText(XP.ToString("F0") + "/" + currentLevelXP.ToString("F0") + " " + Localization.Get("ui_xp"));
        }

        void SetCurrentSkillPoints(int oldLevel, int newLevel)
        {
            // Levels gained times the reward per level; e.g. 2 levels at 3 each show "+6", and no
            // levels shows "0".
            var skillPointsToGive = (newLevel - oldLevel) * TemporalSingleton<SkillSystem>.Me.SkillPointsRewardOnSkip;
            txtSkillPointsValue.text = (skillPointsToGive > 0 ? "+" : "") + skillPointsToGive;
        }

        void Update()
        {
            // Accept is ignored only during the level animation; rewards may still be fading in.
            if (animatingLevel)
            {
                return;
            }
            
            if (Game.Input.Accept.GetButtonDown())
            {
                CloseWindow();    
            }
        }
    }
}
