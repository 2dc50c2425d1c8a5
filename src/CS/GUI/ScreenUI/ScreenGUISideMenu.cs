/*
 * Runs the screen UI's side menu. It shows the gaming-platform avatar and name, the level text, an
 * experience bar, a fame bar, and one group of app buttons picked by game mode. RefreshView turns
 * the menu on, updates these parts, and can either replay the last selected button or fall back to
 * the mode's default. Start wires every button to Select, so a click first highlights that button
 * and stores it as lastBtn, then opens its window. Level, experience and fame are hidden in
 * sandbox unless the cooking school is active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using WI;

namespace CS.GUI.ScreenUI
{
    public class ScreenGUISideMenu : MonoBehaviour
    {
        [SerializeField] ScreenGUISideButton classicDefaultBtn;
        [SerializeField] ScreenGUISideButton sandboxDefaultBtn;
        /// <summary>
        /// Set by Select and kept across closes, so reopening the screen returns to the last page.
        /// </summary>
        ScreenGUISideButton lastBtn;

        [Header("User data")]
        [SerializeField] private Image playerAvatar;
        [SerializeField] private Text playerName;

        [Header("Player level")]
        [SerializeField] private AutoLocalizedText playerLevel;
        [SerializeField] private RectTransform expArea;
        [SerializeField] private RectTransform expBar;
        [SerializeField] private RectTransform left;
        [SerializeField] private RectTransform right;
        [SerializeField] private Image fameEmpty;
        [SerializeField] private Image fameFilled;

        [Header("Close Hint")]
        [SerializeField] GUIInputTutorial tutorialClose;

        [Header("Classic elements")]
        [SerializeField] private List<ScreenGUISideButton> classicButtons;

        [Header("Sandbox elements")]
        [SerializeField] private List<ScreenGUISideButton> sandboxButtons;

        [SerializeField, Header("PelneLor")]
        List<ScreenGUISideButton> pelneLorButton;

        [SerializeField, Header("LeadebBoards")]
        List<ScreenGUISideButton> leaderboardsButton;

        private List<ScreenGUISideButton> allButtons;

        /// <summary>
        /// ScreenGUI calls this with false half a second after start and with true each time it
        /// opens.
        /// </summary>
        public void RefreshView(bool withDefaultView)
        {
            if (gameObject.activeSelf == false)
                gameObject.SetActive(true);

            SetAvatar();
            SetName();

            TogglePlayerLevel();
            TogglePlayerExpBar();
            TogglePlayerFameBar();
            ShowAppButtons();

            if (withDefaultView) SetDefaultView();
        }

        public void HideView()
        {
             gameObject.SetActive(false);
        }

        /// <summary>
        /// The last selected button takes priority over the mode default. Clicking it runs Select
        /// and then ShowOneWindow, which hides the other windows.
        /// </summary>
        private void SetDefaultView()
        {
            if (lastBtn != null)
            {
                lastBtn.Click();
                return;
            }

            if (GameManager.Me.GameStateHasFlag(GameState.Sandbox) && !CookingSchool.CookSchoolManager.Active)
            {
                sandboxDefaultBtn.Click();
                return; 
            }
            else
            {
                classicDefaultBtn.Click();
                return;
            }
        }

        private void Start()
        {
            // Buttons listed in several groups are initialised once, because AllButtons removes
            // duplicates.
            foreach (var btn in AllButtons)
            {
                btn.Init(Select);
            }
        }

        #region Avatar/Name

        private void SetAvatar()
        {
            Texture2D tex = null;
            // Without an initialised platform the avatar image is disabled and the name keeps
            // whatever text it already had.
            if(BC.GamingPlatforms.GamingPlatformManager.IsInitialized)
                tex = BC.GamingPlatforms.GamingPlatformManager.UserInformation.GetAvatar();
            playerAvatar.enabled = tex != null;
            playerAvatar.sprite = tex == null ? null : tex.ToSprite();
        }

        private void SetName()
        {
            if(BC.GamingPlatforms.GamingPlatformManager.IsInitialized)
                playerName.text = BC.GamingPlatforms.GamingPlatformManager.UserInformation.GetUserName();
        }

        #endregion

        #region Level

        private void TogglePlayerLevel()
        {
            // The same sandbox-without-cooking-school test also gates the experience and fame
            // bars.
            if (GameManager.Me.GameStateHasFlag(GameState.Sandbox) && !CookingSchool.CookSchoolManager.Active)
            {
                if (playerLevel.gameObject.activeSelf)
                {
                    playerLevel.gameObject.SetActive(false);
                }
                return;
            }

            if (playerLevel.gameObject.activeSelf == false)
            {
                playerLevel.gameObject.SetActive(true);
            }

            SetPlayerLevel();
        }

        private void SetPlayerLevel()
        {
            playerLevel.text = Localization.Get("ui_level") + " " + PlayerStats.Me.expLevel.ToString();
        }

        private void TogglePlayerExpBar()
        {
            if (GameManager.Me.GameStateHasFlag(GameState.Sandbox) && !CookingSchool.CookSchoolManager.Active)
            {
                if (expArea.gameObject.activeSelf)
                {
                    expArea.gameObject.SetActive(false);
                }
                return;
            }
            
            if (expArea.gameObject.activeSelf == false )
            {
                expArea.gameObject.SetActive(true);
            }

            SetPlayerExpBar();
        }

        /// <summary>
        /// The bar's position runs from left to right across the current level's experience span.
        /// If level 3 needs 300 and level 4 needs 500, an experience of 400 places it halfway. The
        /// level indexes are clamped to the last threshold, so at the top level the span is the
        /// final one and the bar rests at right once it is passed. InverseLerp returns 0 when min
        /// equals max.
        /// </summary>
        private void SetPlayerExpBar()
        {
            float exp = PlayerStats.Me.experience;
            float min = Constants.Me.GetExperienceForLevel(Mathf.Clamp(PlayerStats.Me.expLevel, 0, Constants.Me.ExperienceLevelsThreshold.Last().Level - 1));
            float max = Constants.Me.GetExperienceForLevel(Mathf.Clamp(PlayerStats.Me.expLevel + 1, 0, Constants.Me.ExperienceLevelsThreshold.Last().Level));
            expBar.transform.localPosition = Vector3.Lerp(left.transform.localPosition, right.transform.localPosition, Mathf.InverseLerp(min, max, exp));
        }

        private void TogglePlayerFameBar()
        {
            if (GameManager.Me.GameStateHasFlag(GameState.Sandbox) && !CookingSchool.CookSchoolManager.Active)
            {
                if (fameEmpty.gameObject.activeSelf)
                {
                    fameEmpty.gameObject.SetActive(false);
                }
                return;
            }

            if (fameEmpty.gameObject.activeSelf == false)
            {
                fameEmpty.gameObject.SetActive(true);
            }

            SetPlayerFameBar();
        }

        private void SetPlayerFameBar()
        {
            // Level 5 fills the bar, since each level adds 0.2.
            fameFilled.fillAmount = PlayerStats.Me.fameLevel * 0.2f;
        }

        #endregion

        public GUIInputTutorial TutorialClose { get { return tutorialClose;  } }

        /// <summary>
        /// Built on first access and cached. Union keeps the first occurrence of each button, in
        /// the order classic, sandbox, PelneLor, leaderboards. Edits to the source lists after that
        /// first access are not seen.
        /// </summary>
        public List<ScreenGUISideButton> AllButtons
        {
            get
            {
                if(allButtons == null)
                {
                    allButtons = classicButtons.Union(sandboxButtons).Union(pelneLorButton).Union(leaderboardsButton).ToList();
                }
                return allButtons;
            }
        }

        /// <summary>
        /// Highlights only the given button; passing null clears every highlight while still
        /// recording null as the last button.
        /// </summary>
        public void Select(ScreenGUISideButton btn)
        {
            foreach (var screenGUISideButton in AllButtons)
            {
                screenGUISideButton.SetSelected(screenGUISideButton == btn);
            }
            lastBtn = btn;
        }

        /// <summary>
        /// The PelneLor and Leaderboards flags are only checked in sandbox, and PelneLor wins if
        /// both are set. In sandbox with the cooking school active and neither flag set, button
        /// visibility is left as it was.
        /// </summary>
        private void ShowAppButtons()
        {
            if (GameManager.Me.GameStateHasFlag(GameState.Sandbox))
            {
                if (GameManager.Me.GameStateHasFlag(GameState.PelneLor))
                {
                    ShowPelneLorButtons();
                }
                else if (GameManager.Me.GameStateHasFlag(GameState.Leaderboards))
                {
                    ShowLeaderboardsButtons();
                }
                else
                {
                    if(CookingSchool.CookSchoolManager.Active == false)
                        ShowSandboxButtons();
                }
            }
            else
            {
                ShowClassicButtons();
            }
        }

        /// <summary>
        /// Each Show method hides every button and then enables its own group, so a button shared
        /// between groups ends up active only if it belongs to the group shown.
        /// </summary>
        private void ShowClassicButtons()
        {
            foreach (ScreenGUISideButton btn in AllButtons)
            {
                btn.gameObject.SetActive(false);
            }

            foreach (ScreenGUISideButton btn in classicButtons)
            {
                btn.gameObject.SetActive(true);
            }
        }

        private void ShowSandboxButtons()
        {
            foreach (ScreenGUISideButton btn in AllButtons)
            {
                btn.gameObject.SetActive(false);
            }

            foreach (ScreenGUISideButton btn in sandboxButtons)
            {
                btn.gameObject.SetActive(true);
            }
        }


        private void ShowPelneLorButtons()
        {
            foreach (ScreenGUISideButton btn in AllButtons)
            {
                btn.gameObject.SetActive(false);
            }

            foreach (ScreenGUISideButton btn in pelneLorButton)
            {
                btn.gameObject.SetActive(true);
            }
        }

        private void ShowLeaderboardsButtons()
        {
            foreach (ScreenGUISideButton btn in AllButtons)
            {
                btn.gameObject.SetActive(false);
            }

            foreach (ScreenGUISideButton btn in leaderboardsButton)
            {
                btn.gameObject.SetActive(true);
            }
        }
    }
}
