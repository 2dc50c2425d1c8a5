namespace CS.GUI
{
    using CS.GUI.GameModes;
    using CS.GUI.Settings;
    using Rewired;
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Represents GUI Menu parent object.
    /// </summary>
    public class GUIMenu : MonoBehaviour
    {
        /// <summary>
        /// Notify if menu window hidden ( notify only in case that the window has not been closed by short back action ).
        /// </summary>
        public Action<bool> MenuWindowHidden;

        [SerializeField] private GUIMainMenu              mainMenu;
        [SerializeField] private GUISettings              settings;
        [SerializeField] private GUICredits               credits;
        [SerializeField] private GUIGameModesWindow       gameModes;
        [SerializeField] private GUISaveLoad              gameLoad;
        [SerializeField] private GUILoadTutorialPhase     tutorialLoad;
        [SerializeField] private GUIMainMenuInformationPopup mainMenuInformationPopup;

        /// <summary>
        /// Gets reference to self.
        /// </summary>
        public static GUIMenu Me { get; private set; }

        /// <summary>
        /// Gets reference to <see cref="GUILoadTutorialPhase"/>.
        /// </summary>
        public GUILoadTutorialPhase TutorialLoadUI => tutorialLoad;

        /// <summary>
        /// Gets reference to <see cref="GUISaveLoad"/>.
        /// </summary>
        public GUISaveLoad GameLoadUI => gameLoad;

        /// <summary>
        /// Gets reference to <see cref="GUIGameModesWindow"/>.
        /// </summary>
        public GUIGameModesWindow GameModesUI => gameModes;

        /// <summary>
        /// Gets reference to <see cref="GUICredits"/>.
        /// </summary>
        public GUICredits CreditsUI => credits;

        /// <summary>
        /// Gets reference to <see cref="GUISettings"/>.
        /// </summary>
        public GUISettings SettingsUI => settings;

        /// <summary>
        /// Gets reference to <see cref="GUIMainMenu"/>.
        /// </summary>
        public GUIMainMenu MainMenuUI => mainMenu;

        public GUIMainMenuInformationPopup MainMenuInformationPopupUI => mainMenuInformationPopup;

        /// <summary>
        /// Gets a value indicating whether any window exists that implements GUISingleInstance.
        /// </summary>
        public bool AnyWindowActive => settings.gameObject.activeSelf     ||
                                       credits.gameObject.activeSelf      ||
                                       gameModes.gameObject.activeSelf    ||
                                       gameLoad.gameObject.activeSelf;

        /// <summary>
        /// Mono behaviour Awake function.
        /// </summary>
        private void Awake()
        {
            Me = this;
        }

        /// <summary>
        /// Mono behaviour Start function.
        /// </summary>
        private void Start()
        {
            Initialize();
            // Runs after Initialize so the popup opens above an already shown main menu.
            OpenMainMenuInformationPopup();

            Game.Input.OnControllerChanged += MeOnOnControllerChanged;
        }

        private void OnDestroy()
        {
            Game.Input.OnControllerChanged -= MeOnOnControllerChanged;
        }

        /// <summary>
        /// Gamepad hides and locks the cursor; any other controller frees and shows it.
        /// </summary>
        private void MeOnOnControllerChanged(ControllerType controllerType)
        {
            //Reset mouse state
            Cursor.lockState = controllerType == ControllerType.Joystick ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = controllerType != ControllerType.Joystick;
        }

        /// <summary>
        /// Initalize object.
        /// </summary>
        private void Initialize()
        {
            MainMenuUI.Show();

            SettingsUI.Init();
            GameLoadUI.Init();
            TutorialLoadUI.Init();
            MainMenuInformationPopupUI.Init();
        }

        /// <summary>
        /// Open single instance window.
        /// </summary>
        /// <param name="window">Window instance.</param>
        /// <param name="shouldHideMainMenuUI">Whether the main menu UI should be hidden when opening the window.</param>
        public void ShowWindow(GUISingleInitWindow window, bool shouldHideMainMenuUI = true)
        {
            // Remembers focus so it can be restored when returning, then clears it so the opened
            // window does not react to the old selection.
            MainMenuUI.LastSelectedButton = EventSystem.current.currentSelectedGameObject;
            EventSystem.current.SetSelectedGameObject(null);

            if (shouldHideMainMenuUI)
            {
                MainMenuUI.Hide();
            }

            // The main menu is shown again when the window goes back, and OnHide raises the hidden
            // event.
            window.Show(MainMenuUI.Show, OnHide);

            // False tells listeners a window is now covering the menu.
            MenuWindowHidden?.Invoke(false);
        }

        /// <summary>
        /// Show window for loading save files.
        /// </summary>
        public void OpenGameLoader()
        {
            MainMenuUI.LastSelectedButton = EventSystem.current.currentSelectedGameObject;
            EventSystem.current.SetSelectedGameObject(null);

            MainMenuUI.Hide();
            GameLoadUI.Show(true, null, MainMenuUI.Show, OnHide);

            MenuWindowHidden?.Invoke(false);
        }

        /// <summary>
        /// Open page with settings.
        /// </summary>
        public void OpenSettings()
        {
            if (SettingsUI)
            {
                ShowWindow(SettingsUI);
            }
        }

        /// <summary>
        /// Open credits window.
        /// </summary>
        public void OpenCredits()
        {
            if (CreditsUI)
            {
                ShowWindow(CreditsUI);
            }
        }

        public void OpenGameModes()
        {
            if (GameModesUI)
            {
                ShowWindow(GameModesUI);
            }
        }

        public void OpenMainMenuInformationPopup()
        {
            if (MainMenuInformationPopupUI && IsProperToShowInformationPopup())
            {
                // The popup overlays the menu, so the main menu stays visible behind it.
                ShowWindow(MainMenuInformationPopupUI, shouldHideMainMenuUI: false);
            }
        }

        /// <summary>
        /// To do after window hide.
        /// </summary>
        private void OnHide()
        {
            // Invoked only if a listener is subscribed.
            MenuWindowHidden?.Invoke(true);
        }

        private bool IsProperToShowInformationPopup()
        {
            // Once shown, the popup is marked as seen right away, so it appears at most once per
            // player.
            if (MainMenuInformationPopupUI.BlockPopup) return false;

            string popupPlayerPrefsKey = MainMenuInformationPopupUI.PlayerPrefsKey;
            bool   wasPopupOpened      = PlayerPrefs.GetInt(popupPlayerPrefsKey, 0) == 1;
            
            if (wasPopupOpened == false)
            {
                PlayerPrefs.SetInt(popupPlayerPrefsKey, 1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Exit game.
        /// </summary>
        public void ExitGame()
        {
            Application.Quit();
        }
    }
}
