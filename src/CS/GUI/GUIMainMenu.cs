/*
 * Drives the main menu screen. Each time it is enabled it sets which platform-specific objects are
 * shown. One frame later it shows Continue and Load only when a last save exists, collects the
 * buttons of the main, social, platform, news and background panels, and sets automatic navigation
 * across them. Under joystick control it gives focus back to the last selected button, both then
 * and in Update whenever nothing is selected and the vertical UI axis moves. A static flag makes
 * only the first Awake start the menu music; later ones restore the volume.
 */
namespace CS.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FENRATRA.Analytics.Interfaces;
    using DarkTonic.MasterAudio;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using LanleTix;

    /// <summary>
    /// Represents main menu in GUI.
    /// </summary>
    public class GUIMainMenu : MonoBehaviour, IGUITrackerObservable
    {
        [SerializeField] private GameObject       mainButtons;
        [SerializeField] private Button           continueButton;
        [SerializeField] private Button           loadButton;
        [SerializeField] private GameObject       socialMediaPanel;
        [SerializeField] private GUINewsPanel     newsPanel;
        /// <summary>
        /// Always hidden by SetupSteam, which is the only setup called on enable.
        /// </summary>
        [SerializeField] private List<GameObject> gogObjects;
        /// <summary>
        /// Shown unless Steam reports it is running on a Steam Deck.
        /// </summary>
        [SerializeField] private List<GameObject> steamObjects;
        [SerializeField] private List<GameObject> backgroundSelectionObjects;

        /// <summary>
        /// GUIMenu stores the focused object here before opening another window, so focus can
        /// return to it later.
        /// </summary>
        private          GameObject lastSelectedButton;
        /// <summary>
        /// Static, so its value is shared by all instances and kept when the menu object is created
        /// again.
        /// </summary>
        private static   bool       StartVolumeExecuted;
        /// <summary>
        /// Raised with { true } by Show after activation and with { false } by Hide before
        /// deactivation.
        /// </summary>
        public event Action<object[]> ObservableAction;

        /// <summary>
        /// Gets or sets last selected button in main menu.
        /// </summary>
        public GameObject LastSelectedButton
        {
            get
            {
                // Also true after a stored button was destroyed, or when GUIMenu stored null
                // because nothing was selected.
                if (lastSelectedButton == null)
                {
                    // Falls back to the first button in hierarchy order whose own active flag is
                    // set; First throws if there is none.
                    lastSelectedButton = mainButtons.GetComponentsInChildren<Button>().First(x => x.gameObject.activeSelf)
                       .gameObject;
                }

                return lastSelectedButton;
            }

            set => lastSelectedButton = value;
        }

        /// <summary>
        /// Mono behaviour Awake function.
        /// </summary>
        private void Awake()
        {
            if (!StartVolumeExecuted)
            {
                MusicManager.Me.StartMenuMusic();
                MusicManager.Me.StartVolume();
                StartVolumeExecuted = true;
            }
            else
            {
                MusicManager.Me.StartVolume();
                // Later awakes reset the master volume to full.
                MasterAudio.MasterVolumeLevel = 1;
            }
        }

        /// <summary>
        /// Mono behaviour OnEnbale function.
        /// </summary>
        private void OnEnable()
        {
            // Runs before the deferred block, so the platform objects are already active or hidden
            // when their buttons are gathered.
            SetupSteam();

            Game.Coroutines.StartWaitForNextFrame(() =>
            {
                bool               shouldActivateButtons = false;
                var                lastSave              = Game.SaveLoadManager.GetLastSave();
                List<Selectable>   allSelectables        = new List<Selectable>();

                if (lastSave != null)
                {
                    shouldActivateButtons = true;
                    // Only the presence of a save matters here, so the save's miniature is
                    // destroyed at once.
                    Destroy(lastSave.miniature);
                }

                // Both buttons are set before gathering, so hidden ones stay out of navigation.
                continueButton.gameObject.SetActive(shouldActivateButtons);
                loadButton.gameObject.SetActive(shouldActivateButtons);

                GetSelectables(mainButtons, allSelectables);

                // The social panel is optional; the news panel is used without a null check.
                if (socialMediaPanel != null)
                {
                    GetSelectables(socialMediaPanel, allSelectables);
                }

                GetSelectables(steamObjects, allSelectables);
                GetSelectables(newsPanel.gameObject, allSelectables);
                GetSelectables(backgroundSelectionObjects, allSelectables);

                allSelectables.ToArray().SetAutoNavigation(true, true);

                if (Game.Input.JoystickControl == true)
                {
                    SelectLastButton();
                }
            });
        }

        private void SetupGOG()
        {
            SetObjectsActive(this.gogObjects,   true);
            SetObjectsActive(this.steamObjects, false);
        }

        private void SetupSteam()
        {
            SetObjectsActive(this.gogObjects, false);
            SetObjectsActive(this.steamObjects, !Steamworks.SteamUtils.IsSteamRunningOnSteamDeck());
        }

        private void SetObjectsActive(List<GameObject> objects, bool  active)
        {
            foreach (var gameObject in objects)
            {
                gameObject.SetActive(active);
            }
        }

        private void GetSelectables(List<GameObject> sourceObjects, List<Selectable> selectables)
        {
            foreach (var gameObject in sourceObjects)
            {
                GetSelectables(gameObject, selectables);
            }
        }

        private void GetSelectables(GameObject sourceObject, List<Selectable> selectables)
        {
            // Collects only Button components; GetComponentsInChildren without includeInactive
            // skips inactive objects, so hidden panels add nothing.
            selectables.AddRange(sourceObject.GetComponentsInChildren<Button>());
        }

        /// <summary>
        /// Select last button that user interact with.
        /// </summary>
        private void SelectLastButton()
        {
            EventSystem.current.SetSelectedGameObject(LastSelectedButton);
        }

        /// <summary>
        /// Mono behaviour Update function.
        /// </summary>
        private void Update()
        {
            // All three must hold: joystick mode, no current selection, and a non-zero vertical
            // axis value.
            if (Game.Input.JoystickControl &&
                EventSystem.current.currentSelectedGameObject == null &&
                Game.Input.UIVertical.GetAxis() != 0f)
            {
                SelectLastButton();
            }
        }

        /// <summary>
        /// Show window.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            ObservableAction?.Invoke(new object[] { true });
        }

        /// <summary>
        /// Hide window.
        /// </summary>
        public void Hide()
        {
            ObservableAction?.Invoke(new object[] { false });
            gameObject.SetActive(false);
        }

        public void PlayMenuClickSound()
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("MenuClick");
        }
    }
}
