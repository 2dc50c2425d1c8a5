/*
 * Pause window for a running game: opening it pauses game time, switches to menu music, dims the
 * kitchen UI and shows only the buttons that suit the game state and tutorial. Sub-screens for
 * save, load, settings and tutorials hide this object and get Show as their way back. The window
 * stays open meanwhile, so time stays paused. Save and controller-change handlers are added in
 * OpenWindow and removed in CloseWindow. Leaving for the menu asks for confirmation unless a save
 * happened since the window last opened.
 */
using System;
using System.Collections.Generic;
using Baking.GUI.PhoneUI;
using CS.Quests;
using Shelter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using CS.ChaosTool;
using LanleTix;
using Pizza;
using Rewired;

namespace CS.GUI
{
    public class GUIPauseMenu : GUIGenericWindow
    {
        //savegame dependencies
        private bool GameSavedDuringThisSession { get; set; }

        private const string mutePrefID = "MenuPauseMutePref";

        [SerializeField] private GUIPauseMenuButtonsConfgiuration pauseMenuButtonsConfgiuration;

        [SerializeField] private Toggle muteToggle;
        [SerializeField] private Button exitButton;
        /// <summary>
        /// While true, cancel input is ignored and OpenWindow does nothing; set while a
        /// confirmation popup is up.
        /// </summary>
        public bool Blocked;
        private bool _isAppQuiting;

        /// <summary>
        /// Lets Init run its setup only once, on the first OpenWindow.
        /// </summary>
        private bool initialized;

        private GUIPauseMenuButton[] pauseMenuButtons;
        
        private void Init()
        {
            if (initialized) return;
            // Includes inactive buttons, since visibility is set again on each opening.
            pauseMenuButtons = GetComponentsInChildren<GUIPauseMenuButton>(true);
            muteToggle.onValueChanged.AddListener(OnMuteToggleValueChanged);
            int mutePref = PlayerPrefs.GetInt(mutePrefID, 0);
            muteToggle.isOn = mutePref == 1;
            initialized = true;
        }

        private void Update()
        {
            if(Blocked)
                return;
            
            // Cancel closes the menu only when no popup is active, so dismissing a popup does not
            // also resume the game.
            if (Game.Input.UICancel.GetButtonDown() &&
                !CS.GUI.Popups.GUIPopup.AnyPopupActive)
            {
                BackToGame();
            }
        }

        public override void OpenWindow()
        {
            // Opening is refused during checkout, while another window is active or while time is
            // skipping.
            if (Blocked || CheckoutStand.Me?.DuringCheckout == true || AnyWindowActive || Game.KitchenServices.KitchenInput.TimeSkipping)
                return;

            if (PhoneController.Me.IsNotNull())
            {
                PhoneController.Me.AnimateAnyToHidden();
            }

            GameSavedDuringThisSession = false;
            Game.SaveLoadManager.Saved += HandleSaveLoadManagerOnSaved;
            Game.Input.OnControllerChanged += CheckForController;
            // During any of these tutorials the quests panel is force-hidden here and force-shown
            // again in BackToGame.
            if (FirstPlayTutorial.Active ||
                (PizzaTutorialController.Me != null && PizzaTutorialController.Me.Active) ||
                Game.CurrentShelterGameService?.Tutorial?.IsActive == true)
            {
                QuestsPanel.Me.ForceHide();
            }
            Init();

            base.OpenWindow();
            
            LanleTix.Singleton<GameManager>.Me.PauseTime();
            MusicManager.Me.ChangeMusicSource(MusicManager.MusicMode.MainMenu, muteToggle.isOn, muteToggle.isOn);
            Show();
            MusicManager.Me.DecreaseRadio();

            GUIKitchen.Me.ToggleUIDim(true);
            
            var gameState = LanleTix.Singleton<GameManager>.Me.GameState;
            
            // The configuration gives the base visibility; the checks below override it in order,
            // so a later rule wins.
            var relatedButtons = pauseMenuButtonsConfgiuration.GetAllGUIPauseMenuButtonsByGameState(gameState);

            foreach (var button in pauseMenuButtons)
            {
                var isVisible = relatedButtons.Contains(button.MenuButtonType);

                //hide tutorial button in career outside the first play tutorial
                if (gameState == GameState.Career && button.MenuButtonType == GUIPauseMenuButtonType.LoadTutorial && !FirstPlayTutorial.Active)
                {
                    isVisible = false;
                }

                if (gameState.HasFlag(GameState.Pizza) && button.MenuButtonType == GUIPauseMenuButtonType.LoadTutorial &&
                    PizzaTutorialController.Me != null && PizzaTutorialController.Me.Active)
                {
                    isVisible = true;
                }

                // In shelter mode the tutorial button follows the tutorial state alone, overriding
                // the earlier rules.
                if (gameState.HasFlag(GameState.Shelter) && button.MenuButtonType == GUIPauseMenuButtonType.LoadTutorial && Game.CurrentShelterGameService != null)
                {
                    isVisible = Game.CurrentShelterGameService.Tutorial.IsActive;
                }

                //hide save button when cheat mode is on
                if (button.MenuButtonType == GUIPauseMenuButtonType.SaveGame)
                {
                    if (CS.ChaosTool.ChaosTool.Active || Game.SaveLoadManager.SavingDisabled)
                    {
                        isVisible = false;
                    }
                }
                
                button.gameObject.SetActive(isVisible);
            }

            List<Selectable> selectables = pauseMenuButtons.Select(x => (Selectable)x.Button).ToList();
            selectables.Add(muteToggle);
            selectables.Add(exitButton);
            
            // Navigation is built one frame later, after the visibility changes above, and skips
            // destroyed selectables.
            Game.Coroutines.StartWaitForNextFrame(() =>
            {
                selectables.Where(value => !value.IsNull()).ToArray().SetAutoNavigation();
            });
        }

        private void CheckForController(ControllerType controllerType)
        {
            // A joystick gets the first button selected; other input clears the selection.
            EventSystem.current.SetSelectedGameObject(controllerType == ControllerType.Joystick ? pauseMenuButtons[0].Button.gameObject : null);
            CheckCursor(true);
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            // These pair with the subscriptions in OpenWindow, so repeated opening does not stack
            // handlers.
            Game.SaveLoadManager.Saved -= HandleSaveLoadManagerOnSaved;
            Game.Input.OnControllerChanged -= CheckForController;
            LanleTix.Singleton<GameManager>.Me.UnpauseTime();
            ReturnToGameMusic();
            GUIKitchen.Me.ToggleUIDim(false);
        }

        private void Show()
        {
            gameObject.SetActive(true);
            
            if (Game.Input.JoystickControl)
            {
                EventSystem.current.SetSelectedGameObject(pauseMenuButtons[0].Button.gameObject);
            }
            else
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
            
            Game.KitchenServices.KitchenInput.SetCursor(Game.Input.JoystickControl, !Game.Input.JoystickControl);
            
            int mutePref = PlayerPrefs.GetInt(mutePrefID, 0);
            muteToggle.isOn = mutePref == 1;
            // Called directly because setting isOn to its current value does not fire
            // onValueChanged, and the stored preference must still be applied.
            OnMuteToggleValueChanged(muteToggle.isOn);
        }

        private void Hide()
        {
            gameObject.SetActive(false);            
        }

        private void OnMuteToggleValueChanged(bool isOn)
        {
            PlayerPrefs.SetInt(mutePrefID, isOn ? 1 : 0);
            // Running music coroutines are stopped first so an ongoing fade does not override the
            // instant mute or unmute.
            MusicManager.Me.StopAllCoroutines();
            
            if (isOn)
                MusicManager.Me.InstantMute(MusicManager.MusicMode.MainMenu);
            else 
                MusicManager.Me.InstantUnmute(MusicManager.MusicMode.MainMenu);
        }

        public void BackToMenu(Action onComplete = null)
        {
            CloseWindow();
            GUIKitchen.Me.QuitToMenu(onComplete);
        }

        public void ReturnToGameMusic()
        {
            // Skipped when no game is running or while the application quits, as flagged by
            // OnApplicationQuit.
            if (GameManager.DuringGame && !_isAppQuiting)
            {
                MusicManager.Me.StopAllCoroutines();
                MusicManager.Me.ChangeMusicSource(MusicManager.MusicMode.Radio, muteToggle.isOn);
            }
        }

        public void BackToGame()
        {
            CloseWindow();
            
            // The phone is brought back only if it is still hidden from OpenWindow.
            if (PhoneController.Me.IsNotNull() && PhoneController.Me.State == PhoneController.PhoneState.Hidden)
            {
                PhoneController.Me.AnimateHiddenToAny();
            }

            if (FirstPlayTutorial.Active ||
                (PizzaTutorialController.Me != null && PizzaTutorialController.Me.Active) ||
                Game.CurrentShelterGameService?.Tutorial?.IsActive == true)
            {
                QuestsPanel.Me.ForceShow();
            }
        }

        public void OpenLoadTutorial()
        {
            Hide();
            // Show is passed as the way back to this menu, and CloseWindow as the second callback,
            // which closes the pause window.
            GUILoadTutorialPhase.Me.Show(Show, CloseWindow);
        }

        public void OpenSave()
        {
            Hide();
            if (GUISaveLoad.Me)
            {
                GUISaveLoad.Me.Show(false, null, Show);
            }
        }

        public void OpenLoad()
        {
            Hide();
            if (GUISaveLoad.Me)
            {
                // Loading also gets CloseWindow, so the pause window closes and time resumes;
                // saving only gets the way back.
                GUISaveLoad.Me.Show(true, CloseWindow, Show);
            }
        }

        public void OpenSettings()
        {
            Hide();
            GUIKitchen.Me.GUISettings.Show(Show);
        }

        public void ActionBackToMenu()
        {
            if (!GameSavedDuringThisSession)
            {
                // Blocked keeps cancel input from closing the menu under the popup. Both answers
                // clear it, and ReenablePauseMenu also restores selection.
                Blocked = true;
                GUIKitchen.Me.defaultPopup.Show(String.Empty, 
                    Localization.Get(GetCorrectBackToMenuQuestion()),
                    Localization.Get("menu_yes"),
                    Localization.Get("menu_no"),
                    () =>
                    {
                        BackToMenu();
                        Blocked = false;
                    },
                    ReenablePauseMenu,
                    checkInput: true,
                    popupStacking: true);
            }
            else
            {
                BackToMenu();
            }
        }

        public void ActionBackToGameModes()
        {
            if (!GameSavedDuringThisSession)
            {
                Blocked = true;
                GUIKitchen.Me.defaultPopup.Show(String.Empty, 
                    Localization.Get("back_to_menu_sure"),
                    Localization.Get("menu_yes"),
                    Localization.Get("menu_no"),
                    () =>
                    {
                        Blocked = false;
                        BackToMenu(() =>
                        {
                            GUIMenu.Me.OpenGameModes();
                            GUIMenu.Me.GameModesUI.CheckIfGameModeIsSelected();
                        });
                    },
                    () =>
                    {
                        Blocked = false;
                    },
                    checkInput: true,
                    popupStacking: true);
            }
            else
            {
                BackToMenu(() =>
                {
                    GUIMenu.Me.OpenGameModes();
                    GUIMenu.Me.GameModesUI.CheckIfGameModeIsSelected();
                });
            }
            
        }

        public void ShowPelneLorTutorial()
        {
            CloseWindow();
            PelneLorUI.Me.ShowTutorial();
        }

        public void ShowBakingTutorialsWindow()
        {
            CloseWindow();
            // The pause window closes first, unpausing time, and reopens when the tutorials window
            // calls back.
            Game.UIFacade.ShowBakingTutorialsWindow(() =>
            {
                OpenWindow();
            });
        }

        public void ExitGame()
        {
            GUIKitchen.Me.defaultPopup.Show(String.Empty,
                    Localization.Get("back_to_menu_sure"),
                    Localization.Get("menu_yes"),
                    Localization.Get("menu_no"),
                    () => Application.Quit(),
                    ReenablePauseMenu,
                    checkInput: true,
                    popupStacking: true);
        }

        private void ReenablePauseMenu()
        {
            Blocked = false;
            // Restores the selection for whichever controller is active now.
            CheckForController(Game.Input.CurrentControllerType);
        }

        private string GetCorrectBackToMenuQuestion()
        {
            // Leaderboard runs use their own confirmation text.
            if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Leaderboards))
            {
                return "lb_exit_confirm";
            }
            
            return "back_to_menu_sure";
        }

        private void OnApplicationQuit()
        {
            _isAppQuiting = true;
        }

        private void HandleSaveLoadManagerOnSaved()
        {
            GameSavedDuringThisSession = true;
        }
        
    }
}
