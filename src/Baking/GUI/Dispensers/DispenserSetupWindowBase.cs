/*
 * Base window for the dispenser setup screens. Subclasses call Initialize once, then set
 * VisibleElements to the list they show. They then call SetupContentElementsInButtonGroup and
 * SetupNavigation, which register those elements in a button group and link the last element to
 * the accept button and the bottom row. Typing in the search box, or text coming back from the
 * Steam gamepad input window, calls RefreshView (an empty hook here) and updates the navigation
 * setters. Update closes the window on right-click or UI cancel unless deleteCoveringWindowOpened
 * is set, and every frame it moves the scroll tracker to follow the visible elements.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;
using Steamworks;

namespace Baking.GUI.Dispensers
{
    public class DispenserSetupWindowBase : GUIGenericWindow
    {
        /// <summary>
        /// UpdateAcceptButtonState picks between this label and purchaseLocID, depending on whether
        /// the selected product is unlocked.
        /// </summary>
        [SerializeField] private string acceptLocID = "finalwindow_ok";
        [SerializeField] private string purchaseLocID = "DLC_CC_purchase";

        [SerializeField, Header("Dispenser Setup Base")]
        protected List<Selectable> elementsListBottomSelectables;

        [SerializeField] protected Scrollbar contentScrollbar;
        [SerializeField] protected float scrollSpeed;
        [SerializeField] protected TextButton acceptButton;
        [SerializeField] protected TextButton cancelButton;
        [SerializeField] protected TMP_InputField coveringSearchbox;
        [SerializeField] protected GameObject padControlsHints;

        [SerializeField] protected GUIButtonGroup contentElementsButtonGroup;
        [SerializeField] protected GUIJoystickScrollViewUpdater scrollTracker;

        [SerializeField] private string selectSound = "DispenserClickSound";
        [SerializeField] private List<GUINavigationSetter> navigationSetters;

        /// <summary>
        /// While true, Update ignores the right-click and cancel inputs that would close the
        /// window.
        /// </summary>
        protected bool deleteCoveringWindowOpened;

        /// <summary>
        /// Subclasses replace this each time they show a list. When it is empty, the setup,
        /// navigation and accept handlers return early.
        /// </summary>
        protected List<DispenserSetupElementBase> VisibleElements { get; set; } = new List<DispenserSetupElementBase>();

        private GUISteamGamepadInputHandler gamepadInputHandler;

        /// <summary>
        /// Creates and inits the handler on first access, so OnEnable, OnDisable and OnDestroy can
        /// use it before Initialize has run.
        /// </summary>
        private GUISteamGamepadInputHandler GamepadInputHandler
        {
            get
            {
                if (gamepadInputHandler == null)
                {
                    gamepadInputHandler = new GUISteamGamepadInputHandler();
                    gamepadInputHandler.Init();
                }

                return gamepadInputHandler;
            }
        }

        protected bool Initialized { get; set; }

        /// <summary>
        /// The Initialized flag keeps the button and search box listeners from being added again
        /// when the window reopens. Subclasses call this at the start of their OpenWindow.
        /// </summary>
        protected void Initialize()
        {
            if (Initialized)
            {
                return;
            }

            GamepadInputHandler.Init();
            InitializeView();
            Initialized = true;

            padControlsHints.SetActive(false);
        }

        public override void OpenWindow()
        {
            base.OpenWindow();
            if (Game.Input.JoystickControl)
            {
                HideCursor();
            }
        }

        public override void CloseWindow()
        {
            // Clears the search text, so the next opening starts with no filter.
            coveringSearchbox.text = string.Empty;
            base.CloseWindow();
        }

        protected virtual void OnEnable()
        {
            Game.Input.OnControllerChanged += OnControllerChanged;
            GamepadInputHandler.WindowClosed += OnGamepadInputReceived;
            // Selecting the search box opens the gamepad text window. When that window closes, its
            // text comes back through WindowClosed into OnGamepadInputReceived.
            coveringSearchbox.onSelect.AddListener(GamepadInputHandler.OpenWindow);
            Game.Coroutines.StartWaitForNextFrame(UpdateNavigationSetters);
        }

        protected virtual void OnDisable()
        {
            Game.Input.OnControllerChanged -= OnControllerChanged;
            GamepadInputHandler.WindowClosed -= OnGamepadInputReceived;
            coveringSearchbox.onSelect.RemoveListener(GamepadInputHandler.OpenWindow);
        }

        private void OnGamepadInputReceived(string desiredText)
        {
            // Puts the gamepad-entered text into the search box. Navigation is rebuilt on the next
            // frame, and the EventSystem selection moves to the group's selected item.
            coveringSearchbox.text = desiredText;
            UpdateNavigationSetters();
            Game.Coroutines.StartWaitForNextFrame(() => SetupNavigation(true));
        }

        protected override void OnDestroy()
        {
            GamepadInputHandler.Deinit();
            base.OnDestroy();
        }

        protected virtual void Update()
        {
            if (!deleteCoveringWindowOpened)
            {
                // Right-click closes the window only if the player has the RightClickShop ability.
                if (Player.Me.HasAbilityForSchool(PlayerActionAbility.RightClickShop) && Game.Input.RightClick.GetButtonDown())
                {
                    CloseWindow();
                }

                if (Game.Input.UICancel.GetButtonDown(Game.Input.JoystickControl, "button_close"))
                {
                    CloseWindow();
                }
            }

            // Runs every frame, even while deleteCoveringWindowOpened is set.
            scrollTracker.Update(VisibleElements.Select(x => x.gameObject));
        }

        /// <summary>
        /// Default behaviour: the first visible element is preselected, and HandleSelectElement is
        /// registered as the selection callback.
        /// </summary>
        protected virtual void SetupContentElementsInButtonGroup()
        {
            if (VisibleElements.Count == 0)
            {
                return;
            }

            var firstElement = VisibleElements[0].gameObject;

            contentElementsButtonGroup.InitDynamically(VisibleElements.Select(x=>x.gameObject).ToList(), firstElement, true, HandleSelectElement);
        }

        /// <summary>
        /// Auto navigation is turned on first, then the last element and the bottom row are
        /// overridden explicitly. When clickOnSelectedElement is true, the EventSystem selection
        /// also moves to the group's selected item. The final tracker update is forced.
        /// </summary>
        protected void SetupNavigation(bool clickOnSelectedElement)
        {
            if (VisibleElements.Count == 0)
            {
                return;
            }
            
            contentElementsButtonGroup.Selectables.SetAutoNavigation(true);
            SetupBottomNavigation(VisibleElements.Select(x=>x.ButtonElement));
            if (clickOnSelectedElement)
            {
                EventSystem.current.SetSelectedGameObject(contentElementsButtonGroup.SelectedItem.gameObject);
            }
            scrollTracker.Update(VisibleElements.Select(x=>x.gameObject), true);
        }
        
        /// <summary>
        /// With three elements, only the third one's selectOnDown is set, to the accept button.
        /// Each bottom selectable's selectOnUp is set to that third element. Each of those controls
        /// has its mode set to Explicit.
        /// </summary>
        private void SetupBottomNavigation(IEnumerable<Selectable> selectables)
        {
            // Returning early on an empty sequence keeps Last() from throwing.
            if (selectables.Count() == 0)
            {
                return;
            }
            var lastToUse = selectables.Last();
            
            var lastNavigation = lastToUse.navigation;
            lastNavigation.mode = Navigation.Mode.Explicit;
            lastNavigation.selectOnDown = acceptButton;
            lastToUse.navigation = lastNavigation;

            foreach (var selectable in elementsListBottomSelectables)
            {
                var navigation = selectable.navigation;
                navigation.mode = Navigation.Mode.Explicit;
                navigation.selectOnUp = lastToUse;    
                selectable.navigation = navigation;
            }
        }
        
        /// <summary>
        /// Does the same linking as SetupNavigation, but uses the group's own selectables and
        /// leaves the selection alone.
        /// </summary>
        private void SetNavigationForAllButSelectedItem()
        {
            if (VisibleElements.Count == 0)
            {
                return;
            }
            
            var selectables = contentElementsButtonGroup.Selectables.ToList();

            selectables.SetAutoNavigation(true);
            SetupBottomNavigation(selectables);
        }

        /// <summary>
        /// Deferred by one frame. Overrides call this base first.
        /// </summary>
        protected virtual void HandleSelectElement()
        {
            Game.Coroutines.StartWaitForNextFrame(SetNavigationForAllButSelectedItem);
        }

        protected void UpdateAcceptButtonState(bool isSelectedProductUnlocked)
        {
            if(isSelectedProductUnlocked)
            {
                acceptButton.Text.text = Localization.Get(acceptLocID);
            }
            else
            {
                acceptButton.Text.text = Localization.Get(purchaseLocID);
            }
        }

        /// <summary>
        /// Reselects the same index after the list is rebuilt, so the purchased item stays
        /// highlighted. It then focuses the accept button and reruns the selection handler, so the
        /// selected data comes from the refreshed element.
        /// </summary>
        protected void RefreshAfterPurchase()
        {
            var currentIndex = contentElementsButtonGroup.SelectedIndex;
            RefreshView();
            contentElementsButtonGroup.SelectIndex(currentIndex);
            EventSystem.current.SetSelectedGameObject(acceptButton.gameObject);
            HandleSelectElement();
        }

        protected virtual void InitializeView()
        {
            // Each control is null-checked. This runs once, through Initialize.
            coveringSearchbox?.onValueChanged.AddListener(HandleOnSearchboxValueChanged);
            
            acceptButton?.onClick.AddListener(PlaySound);
            cancelButton?.onClick.AddListener(PlaySound);
            cancelButton?.onClick.AddListener(CloseWindow);
        }

        /// <summary>
        /// Empty hook. Overrides rebuild whichever list is shown.
        /// </summary>
        protected virtual void RefreshView()
        {
            
        }

        protected virtual void OnControllerChanged(Rewired.ControllerType controllerType)
        {
            // Custom and Joystick controllers hide the cursor. Any other controller type goes
            // through CheckCursor.
            if (controllerType == Rewired.ControllerType.Custom || controllerType == Rewired.ControllerType.Joystick)
            {
                HideCursor();
            }
            else
            {
                CheckCursor();
            }
        }

        /// <summary>
        /// Overrides apply the search filter to their list views before calling this base.
        /// </summary>
        protected virtual void HandleOnSearchboxValueChanged(string newValue)
        {
            RefreshView();
            UpdateNavigationSetters();
        }

        private void UpdateNavigationSetters()
        {
            foreach (var navigationSetter in navigationSetters)
            {
                navigationSetter.UpdateNavigation();
            }
        }

        private void PlaySound()
        {
            // A null or empty sound name plays nothing.
            if (!string.IsNullOrEmpty(selectSound))
            {
                MasterAudio.PlaySoundAndForget(selectSound);
            }
        }
    }
}
