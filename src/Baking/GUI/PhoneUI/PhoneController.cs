/*
 * Drives a singleton phone UI window through four visual states (full view, top bar only,
 * notification view, hidden) by setting animator bools, and blocks input for a fixed time after
 * each state change. Each frame, Update reads the Toggle key and hands off to the handler for the
 * current state: a short press switches between full view and top bar, and holding the key past a
 * threshold hides the phone. The controller owns the app list and creates one launch button per
 * app at startup. At most one app is open at a time, through OpenAppAction and CloseAppAction, and
 * the previously open app is remembered so closing the phone can restore it. Notifications raised
 * through MobileNotifications are queued on a child notification panel, which switches the phone
 * into notification view when it is not already open, and a pinned recipe or order is reopened in
 * its app whenever the phone is hidden to the top bar.
 */
using Baking.GUI.PhoneUI.Bakedex;
using Baking.Phone;
using CS.GUI;
using DarkTonic.MasterAudio;
using Pizza;
using Pizza.GUI.PhoneUI;
using Rewired;
using Sushi;
using Sushi.GUI.Phone;
using Sushi.GUI.Phone.RecipeDetails;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI
{
    public class PhoneController : GUIGenericWindow
    {
        /// <summary>
        /// Assigned in Init from Awake and reset to null in OnDestroy, so it is null before the
        /// first instance wakes and after it is destroyed.
        /// </summary>
        public static PhoneController Me { get; private set; }

        public const float Width = 1080;
        public const float Height = 1920;
        /// <summary>
        /// Raised by PinElement after the pinned animator bool is set; ElementUnpinned receives the
        /// element that was pinned just before clearing.
        /// </summary>
        public event Action<IPhonePinnable> ElementPinned;
        public event Action<IPhonePinnable> ElementUnpinned;

        /// <summary>
        /// State only changes through SetPhoneState, which records the old value in PreviousState;
        /// the return paths out of Hidden and NotificationView use PreviousState to pick their
        /// target.
        /// </summary>
        public enum PhoneState
        {
            FullView,
            OnlyTopBar,
            NotificationView,
            Hidden
        }

        #region AnimatorBoolNames

        /// <summary>
        /// These strings are parameter names looked up on phoneAnimator's controller, so each must
        /// match a parameter defined there.
        /// </summary>
        private const string BoolFullView = "FullViewB";
        private const string BoolHidden = "HiddenB";
        private const string BoolOnlyTopBar = "OnlyTopBarB";
        private const string BoolNotificationView = "NotificationViewB";
        private const string BoolPinnedRecipe = "PinnedRecipeB";
        private const string BoolNotificationMedium = "MediumNotifyB";
        private const string BoolNotificationBig = "BigNotifyB";
        private const string BoolNotificationQuest = "QuestNotifyB";
        /// <summary>
        /// A trigger rather than a bool, fired by ReNotifyAnimation.
        /// </summary>
        private const string ReNotifyT = "ReNotifyT";

        #endregion

        /// <summary>
        /// True between OpenWindow and CloseWindow; CloseWindow runs its app-restore step only
        /// while this is true, so a second CloseWindow does not repeat it.
        /// </summary>
        public bool Active { get; private set; }
        /// <summary>
        /// Seconds of input lock after each state change, also used as the delay before the
        /// tutorial window and the pinned-element reopen in CheckPinnedRecipe.
        /// </summary>
        public const float AnimationLockTime = 0.3f;
        /// <summary>
        /// Set by SetPhoneState and cleared by OnAnimationCompleted; while true, Update skips every
        /// per-state input handler.
        /// </summary>
        public bool AnimationLocked { get; private set; }

        public float AppToggleTime => AnimationLockTime;

        #region SO Refs

        [SerializeField]
        private MobileAppButton appButtonPrefab;
        [SerializeField]
        private RectTransform contentParent;
        /// <summary>
        /// CreateAppButtons appends one instantiated button per app to this list, so any buttons
        /// assigned in the inspector stay at the front. OpenAppAction and CloseAppAction enable or
        /// disable all of these buttons together.
        /// </summary>
        [SerializeField]
        private List<MobileAppButton> allAppButtons;
        /// <summary>
        /// In sandbox mode, CreateAppButtons removes apps not flagged for sandbox before any
        /// buttons are made, and the remaining order sets the button order.
        /// </summary>
        [SerializeField]
        private List<MobileApp> apps;
        [SerializeField]
        private GUIStylesheet phoneColors;
        [SerializeField]
        private Animator phoneAnimator;
        [SerializeField]
        private RectTransform phoneUIPivot;
        /// <summary>
        /// Its fill is driven every frame in Update from holdKeyTime.
        /// </summary>
        [SerializeField]
        private Image arrowFillMask;
        [SerializeField]
        private AppButtonTooltip appNameTooltip;
        [SerializeField]
        private WorldSpaceVirtualCursor virtualCursor;

        /// <summary>
        /// Found among the children in Init, inactive ones included; Update and
        /// UpdateNotificationPanel use it without a null check.
        /// </summary>
        private IPhoneNotificationPanel notificationPanel;
        #endregion

        #region background

        public GUIStylesheet PhoneColors => phoneColors;
        public RectTransform PhoneUIPivot => phoneUIPivot;

        /// <summary>
        /// The single open app, set only by OpenAppAction and cleared by CloseAppAction;
        /// OpenAppAction refuses to run while it is non-null.
        /// </summary>
        private MobileApp visibleApp;
        #endregion

        public MobileApp CurrentApp => visibleApp;
        /// <summary>
        /// Set by ForceOpenApp to the app open before the switch, and cleared when the user
        /// launches an app from its button; CloseWindow uses it to swap the previous app back in.
        /// </summary>
        public MobileApp PreviousApp { get; private set; }
        public List<MobileApp> Apps => apps;
        private PhoneState PreviousState { get; set; }
        public PhoneState State { get; private set; }

        /// <summary>
        /// Checked by the top-bar, hidden and notification-view input handlers before they react to
        /// Toggle. Any entry in lockingObjects blocks opening. The last clause compares with !=
        /// true, so a missing BakingUI counts as no tutorial showing.
        /// </summary>
        public bool CanOpenPhone
            => !AnyWindowActive
            && lockingObjects.Count == 0
            && !LanleTix.Singleton<PhotoModeEffects>.Me.PhotoModeEnabled
            && !LanleTix.Singleton<ContextStrategyController>.Me.IsUseContextControll
            && !Game.KitchenServices.KitchenInput.TimeSkipping
            && !Game.CurrentGameService.DayFlow.DuringNextDayCoroutine
            && LanleTix.TemporalSingleton<BakingUI>.Me?.BakingTutorials.IsShowingInGameTutorial != true;

        public WorldSpaceVirtualCursor VirtualCursor => virtualCursor;

        #region check phone open/shown conditions

        /// <summary>
        /// Holding Toggle for this many seconds hides the phone instead of performing the
        /// short-press action.
        /// </summary>
        [SerializeField]
        private float toggleKeyHoldTimeToHideUI = 1.44f;
        /// <summary>
        /// Accumulates deltaTime while Toggle is held and is reset to 0 after each short-press or
        /// long-hold decision.
        /// </summary>
        private float holdKeyTime = 0.0f;
        /// <summary>
        /// Set on the Toggle press in Update, even during the animation lock, and cleared by the
        /// state handlers once they act.
        /// </summary>
        private bool checkHoldKey = false;

        /// <summary>
        /// A set, so locking twice with the same object counts once and a single UnlockOpeningPhone
        /// releases it; every distinct locking object must unlock before the phone can open.
        /// </summary>
        private readonly HashSet<object> lockingObjects = new();

        #endregion

        private Canvas thisCanvas;
        private CanvasGroup thisCanvasGroup;
        private MobileAppButton settingsButton;

        public void LockOpeningPhone(object lockingObject)
        {
            lockingObjects.Add(lockingObject);
        }

        public void UnlockOpeningPhone(object lockingObject)
        {
            lockingObjects.Remove(lockingObject);
        }

        /// <summary>
        /// Awake runs before OnEnable on the same object, so the buttons built by CreateAppButtons
        /// are already in allAppButtons when the settings button is searched for here.
        /// </summary>
        private void OnEnable()
        {
            Game.Input.OnControllerChanged += OnControllerChanged;
            settingsButton = allAppButtons.FirstOrDefault(x => x.ParentApp is Pizza.GUI.PhoneUI.SettingsApp);
        }

        private void OnDisable()
        {
            Game.Input.OnControllerChanged -= OnControllerChanged;
        }

        private void OnControllerChanged(ControllerType controllerType)
        {
            CheckController();
        }

        /// <summary>
        /// Matches cursor handling to the input device: under joystick control the cursor is
        /// hidden, otherwise CheckCursor(false) decides. Runs on controller changes and on every
        /// open and close.
        /// </summary>
        private void CheckController()
        {
            if (Game.Input.JoystickControl)
            {
                HideCursor();
            }
            else
            {
                CheckCursor(false);
            }
        }

        /// <summary>
        /// Does not change State; callers pair it with an Animate method that moves the phone into
        /// full view.
        /// </summary>
        public override void OpenWindow()
        {
            if (!activeWindows.Contains(this))
            {
                activeWindows.Add(this);
            }

            // Brings the canvas forward and lets it take input again.
            ToggleCanvas(true);

            CheckController();
            Active = true;
            Game.Services.GetService<BakingService>()?.SmartphoneEvents?.NotifySmartphoneUsed();
            if (virtualCursor == null)
            {
                // Falls back to searching children, inactive ones included, when the field was not
                // assigned.
                virtualCursor = GetComponentInChildren<WorldSpaceVirtualCursor>(true);
            }

            // Resolution is passed as a getter, so the cursor reads the current _resolution
            // whenever it needs it.
            virtualCursor.Init(GetComponent<GraphicRaycaster>(), () => Resolution, () => false, false);
            if (Game.Input.JoystickControl && CurrentApp == null)
            {
                // Gives joystick navigation a starting button when no app is open; with an empty
                // list, the selection becomes null.
                EventSystem.current.SetSelectedGameObject(allAppButtons.FirstOrDefault()?.gameObject);
            }

            if (visibleApp?.CurrentView != null)
            {
                visibleApp.CurrentView.ForceShow();
                visibleApp.CurrentView.Refresh();
            }

            if (settingsButton != null)
            {
                // The settings button is shown only after the custom menu has been introduced, and
                // this is rechecked on every open.
                bool shouldBeVisible = Game.CurrentPizzaGameService.CustomMenuService.WasAlreadyIntroduced;
                if (settingsButton.gameObject.activeSelf != shouldBeVisible)
                {
                    settingsButton.gameObject.SetActive(shouldBeVisible);
                }
            }

            OnWindowOpened();
        }

        public override void CloseWindow()
        {
            if (activeWindows.Contains(this))
            {
                activeWindows.Remove(this);
            }

            ToggleCanvas(false);
            CheckController();
            Game.Services.GetService<BakingService>()?.SmartphoneEvents?.NotifyCloseWindow();
            // The restore step below runs only on the first close after an open.
            if (Active)
            {
                Active = false;

                if (CurrentApp != null)
                {
                    CurrentApp.OnPhoneHidden();
                    // If the view is marked to hide on phone close, its previous view is shown
                    // again. If the app was forced open over another one, as ForceOpenApp does for
                    // a pinned element, the current app is force-closed and the earlier app
                    // force-reopened. With PreviousApp null, as after a button launch, the app is
                    // closed and nothing is reopened.
                    if (CurrentApp.CurrentView.HideOnPhoneClose)
                    {

                        if (CurrentApp.PreviousView != null)
                        {
                            CurrentApp.PreviousView.ForceShow();
                        }

                        if (PreviousApp != CurrentApp)
                        {
                            CloseAppAction(true);
                            if (PreviousApp != null)
                            {
                                OpenAppAction(PreviousApp, true);
                            }
                        }

                    }
                }

            }

            if (Game.Input.JoystickControl)
            {
                // Clears the selection so joystick navigation does not keep targeting a phone
                // button while the phone is closed.
                EventSystem.current.SetSelectedGameObject(null);
            }

            OnWindowClosed();
        }

        /// <summary>
        /// Always animates to the top bar, whatever the current state, and then lets
        /// CheckPinnedRecipe reopen the pinned element's view after the lock time.
        /// </summary>
        public override void HideWindow()
        {
            CloseWindow();
            AnimateFullViewToOnlyTopBar();
            CheckPinnedRecipe();
            Game.Services.GetService<BakingService>()?.SmartphoneEvents?.NotifyHideWindow();
        }

        public void ForceShowPhone()
        {
            OpenWindow();

            // In FullView nothing more is done, so no state change or input lock follows.
            switch (State)
            {
                case PhoneState.FullView: break;
                case PhoneState.OnlyTopBar:
                    AnimateOnlyTopBarToFullView();
                    break;
                case PhoneState.NotificationView:
                    AnimateNotificationViewToFullView();
                    break;
                case PhoneState.Hidden:
                    AnimateHiddenToFullView();
                    break;
            }
        }

        /// <summary>
        /// Changes alpha only; interactability and raycast blocking are handled by ToggleCanvas.
        /// </summary>
        public void ToggleVisible(bool visible)
        {
            thisCanvasGroup.alpha = visible ? 1 : 0;
        }

        /// <summary>
        /// Discards the result, for callers that need a method returning nothing.
        /// </summary>
        public void CloseAppActionTrigger()
        {
            CloseAppAction();
        }

        public bool CloseAppAction()
        {
            return CloseAppAction(false);
        }

        /// <summary>
        /// Returns false when no app is open or when the open app has ClosePhoneOnClose set. In the
        /// second case, visibleApp stays set even though the buttons were already re-enabled.
        /// Callers treat false as a request to hide the phone: for example, Back on an app with
        /// ClosePhoneOnClose gets false here and BackAction then calls HideWindow.
        /// </summary>
        public bool CloseAppAction(bool force)
        {
            if (visibleApp == null)
            {
                return false;
            }

            allAppButtons.ForEach(x => x.button.enabled = true);

            if (visibleApp.ClosePhoneOnClose)
            {
                return false;
            }

            if (force)
            {
                visibleApp.ForceHide();
            }
            else
            {
                visibleApp.Hide();
            }

            if (Game.Input.JoystickControl)
            {
                // Puts joystick focus back on the launch button of the app being closed.
                EventSystem.current.SetSelectedGameObject(visibleApp.AppButton?.gameObject);
            }

            virtualCursor.Hide();

            visibleApp = null;

            return true;
        }

        /// <summary>
        /// PreviousApp is recorded before any switch. If an app of type T is already open, it is
        /// neither closed nor reopened, and only its view changes.
        /// </summary>
        public void ForceOpenApp<T, V>() where T : MobileApp where V : MobileAppView
        {
            PreviousApp = CurrentApp;

            if (visibleApp is not T)
            {
                if (visibleApp != null)
                {
                    CloseAppAction();
                }

                // The first T in apps is opened; once visibleApp is set, OpenAppAction turns away
                // any later match.
                foreach (var item in apps)
                {
                    if (item is T)
                    {
                        OpenAppAction(item, true);
                    }
                }
            }

            visibleApp.ForceOpenView<V>();
        }

        /// <summary>
        /// Returns the first app of type T in list order; otherwise it logs an error and returns
        /// null.
        /// </summary>
        public T GetApp<T>() where T : MobileApp
        {
            foreach (var item in apps)
            {
                if (item is T)
                {
                    return (T)item;
                }
            }

            Debug.LogError("App not found:\n- doesn't exist in current scene\n- not referenced in apps list");
            return default;
        }

        public V GetView<T, V>() where T : MobileApp where V : MobileAppView
        {
            return GetApp<T>().GetView<V>();
        }

        /// <summary>
        /// Searches every app's AllViews in the order of apps and returns the first view of type T.
        /// </summary>
        public T GetView<T>() where T : MobileAppView
        {
            foreach (var item in apps.SelectMany(x => x.AllViews))
            {
                if (item is T)
                {
                    return (T)item;
                }
            }

            Debug.LogError("View not found:\n- doesn't exist in current scene\n- not referenced in any app's allAppViews");
            return default;
        }

        public void ShowAppName(string appName)
        {
            // The tooltip is optional; both calls are skipped when it is unassigned.
            appNameTooltip?.SetVisible(true);
            appNameTooltip?.SetText(appName);
        }

        public void HideAppName()
        {
            appNameTooltip?.SetVisible(false);
        }

        public IPhonePinnable PinnedElement { get; private set; }

        /// <summary>
        /// Replaces any earlier pinned element without raising ElementUnpinned for it.
        /// </summary>
        public void PinElement(IPhonePinnable pinableElement)
        {
            PinnedElement = pinableElement;
            phoneAnimator.SetBool(BoolPinnedRecipe, true);
            ElementPinned?.Invoke(PinnedElement);
        }

        public void UnpinCurrentElement()
        {
            // Captured before clearing, so handlers receive the element even though PinnedElement
            // is already null when they run; with nothing pinned, they receive null.
            var pinnedObject = PinnedElement;
            PinnedElement = null;
            phoneAnimator.SetBool(BoolPinnedRecipe, false);
            ElementUnpinned?.Invoke(pinnedObject);
        }

        /// <summary>
        /// Hides the phone to the top bar, waits the lock time so that transition plays, then shows
        /// the tutorials window, whose callback brings the phone back to full view.
        /// </summary>
        public void OpenTutorialAction()
        {
            HideWindow();
            Game.Coroutines.StartWaitForSeconds(() =>
            {
                Game.UIFacade.ShowBakingTutorialsWindow(() =>
                {
                    ForceShowPhone();
                });

            }, AnimationLockTime);
        }

        public void ReNotifyAnimation()
        {
            phoneAnimator.SetTrigger(ReNotifyT);
        }

        /// <summary>
        /// Each notification mode only sets its own bool; AnimateNotificationPanelToAny clears the
        /// medium and big bools but not the quest one.
        /// </summary>
        public void MediumNotificationMode(bool active)
        {
            phoneAnimator.SetBool(BoolNotificationMedium, active);
        }

        public void BigNotificationMode(bool active)
        {
            phoneAnimator.SetBool(BoolNotificationBig, active);
        }

        public void QuestNotificationMode(bool active)
        {
            phoneAnimator.SetBool(BoolNotificationQuest, active);
        }

        /// <summary>
        /// Handed to the virtual cursor through a getter in OpenWindow.
        /// </summary>
        public Vector2 Resolution => _resolution;
        [SerializeField]
        private Vector2 _resolution;

        /// <summary>
        /// Tries three steps in order: the open view handles Back, then the app is closed, then the
        /// phone is hidden. With no app open, visibleApp?. yields null, which is not true, so
        /// control moves straight to CloseAppAction, which returns false, and the phone hides.
        /// </summary>
        public void BackAction()
        {
            if (visibleApp?.CurrentView.Back() != true
                && !CloseAppAction())
            {
                HideWindow();
            }
        }

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// MobileNotifications.OnNotify is static, so both handlers are removed here; otherwise the
        /// event would keep calling into the destroyed controller. The open app is force-hidden and
        /// every app is deinitialised.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            MobileNotifications.OnNotify -= UpdateNotificationPanel;
            MobileNotifications.OnNotify -= HandleQuestNotificationInFullView;

            if (visibleApp != null)
            {
                visibleApp.ForceHide();
            }

            foreach (var item in apps)
            {
                item.Deinit();
            }

            Me = null;
        }

        protected void Update()
        {
            // Mathf.Lerp clamps t to 0..1 and Image.fillAmount clamps to 0..1, so with the default
            // 1.44 the arrow fills after about 0.69 s of holding (0.5 s gives 0.72).
            arrowFillMask.fillAmount = Mathf.Lerp(0, toggleKeyHoldTimeToHideUI, holdKeyTime);
            if (Game.Input.Toggle.GetButtonDown())
            {
                // Set before the lock check, so a press during the lock is remembered and handled
                // once the lock ends.
                checkHoldKey = true;
            }

            // Keeps state transitions from overlapping: no handler runs until OnAnimationCompleted
            // clears the lock.
            if (AnimationLocked)
            {
                return;
            }

            switch (State)
            {
                case PhoneState.FullView:
                    HandleInputForFullView();
                    break;
                case PhoneState.OnlyTopBar:
                    HandleInputForOnlyTopBar();
                    break;
                case PhoneState.NotificationView:
                    HandleInputForNotificationView();
                    // The panel is advanced by deltaTime; once it reports itself not visible, the
                    // phone returns to the state it had before the notification.
                    notificationPanel.UpdatePanel(Time.deltaTime);
                    if (!notificationPanel.Visible)
                    {
                        AnimateNotificationPanelToAny();
                    }
                    break;
                case PhoneState.Hidden:
                    HandleInputForHidden();
                    break;
            }
        }

        /// <summary>
        /// Me is set first, so other code can reach the controller during the rest of startup.
        /// Buttons are created synchronously, before OnEnable, while app initialisation waits for
        /// InitRoutine.
        /// </summary>
        protected void Init()
        {
            Me = this;
            thisCanvas = GetComponent<Canvas>();
            thisCanvasGroup = GetComponent<CanvasGroup>();

            notificationPanel = GetComponentInChildren<IPhoneNotificationPanel>(true);

            Active = false;

            // The controller starts in FullView even though Active is false; InitRoutine's
            // HideWindow then moves it to the top bar.
            State = PreviousState = PhoneState.FullView;
            CreateAppButtons();
            Game.Coroutines.StartCoroutine(InitRoutine());
            MobileNotifications.OnNotify += UpdateNotificationPanel;
            MobileNotifications.OnNotify += HandleQuestNotificationInFullView;
        }

        /// <summary>
        /// Waits at least one frame, then until the game service reports itself initialised, so
        /// apps initialise only after game data is ready and the phone settles into the top bar.
        /// </summary>
        private IEnumerator InitRoutine()
        {
            yield return null;
            while (!Game.CurrentGameService.Initialized)
            {
                yield return null;
            }

            InitApps();

            HideWindow();
        }


        private void UpdateNotificationPanel(MobileApp mobileApp, MobileAppView mobileAppView)
        {
            // Ignored when the phone is fully open, or in the top bar with an element pinned;
            // HandleQuestNotificationInFullView covers quest notifications in exactly these
            // states.
            if (State == PhoneState.FullView || (State == PhoneState.OnlyTopBar && PinnedElement != null))
            {
                return;
            }

            // Apps without a notification icon raise no panel notification.
            if (mobileApp.AppData.notificationIcon == null)
            {
                return;
            }

            // From top bar or hidden, the phone moves to notification view; if it is already in
            // notification view, the notification is only queued.
            switch (State)
            {
                case PhoneState.OnlyTopBar:
                    AnimateOnlyTopBarToNotificationView();
                    break;
                case PhoneState.Hidden:
                    AnimateHiddenToNotificationView();
                    break;
            }

            // Orders, archived-order and quests notifications are queued with visible false and
            // carry a data object: the latest current order, the last entry of GetHistory(1), or
            // the last completed quest.
            var orders = mobileAppView is OrdersView;
            var order = mobileAppView is ArchivedOrderSummaryView;
            var questsView = mobileAppView is QuestsView;
            var visible = !(orders || order || questsView);

            object dataObj = null;
            if (orders)
            {
                dataObj = Game.Services.GetService<PizzaService>().OrdersManager.CurrentOrders.LastOrDefault();
            }
            else if (order)
            {
                dataObj = Game.Services.GetService<PizzaService>().OrdersSummaryManager.GetHistory(1).LastOrDefault();
            }
            else if (questsView)
            {
                dataObj = Game.Services.GetService<PizzaService>().QuestsManager.LastCompletedQuest;
            }

            notificationPanel.QueueNotification(new NotificationData
            {
                mobileApp = mobileApp,
                sprite = mobileApp?.AppData.notificationIcon,
                count = mobileApp?.GetNotificationsInApp() ?? 1,
                visible = visible,
                data = dataObj,
            });
        }

        /// <summary>
        /// Uses the same state test as UpdateNotificationPanel but acts only for quest views, and
        /// expects the panel to be an OrdersNotificationPanel.
        /// </summary>
        private void HandleQuestNotificationInFullView(MobileApp mobileApp, MobileAppView mobileAppView)
        {
            if (State == PhoneState.FullView || (State == PhoneState.OnlyTopBar && PinnedElement != null))
            {
                if (mobileAppView is not QuestsView)
                {
                    return;
                }

                (notificationPanel as OrdersNotificationPanel).ShowQuestNotificationInFullView();
            }
        }

        #region apps

        ///<summary>Creates app buttons and puts them in content parent</summary>
        private void CreateAppButtons()
        {
            // Filtering runs before buttons are made, so removed apps get no button and no
            // ConnectAppLaunchButton call.
            if (LanleTix.Singleton<GameManager>.Me.IsSandboxMode)
            {
                apps.RemoveAll((MobileApp value) => value.AppData.shouldBeAvaiableInSandbox == false);
            }

            int i = 0;
            foreach (var item in apps)
            {
                var but = Instantiate(appButtonPrefab, contentParent);
                // Sibling index i places the new buttons at the start of contentParent, in apps
                // order, ahead of its existing children.
                but.transform.SetSiblingIndex(i);
                but.SetData(item.AppData, item, () =>
                {
                    // Clearing PreviousApp stops CloseWindow from swapping a user-launched app
                    // back to an earlier one.
                    PreviousApp = null;
                    OpenAppAction(item);
                });

                allAppButtons.Add(but);
                item.ConnectAppLaunchButton(but);
                i++;
            }
        }

        /// <summary>
        /// Called once, from InitRoutine, after the game service is initialised.
        /// </summary>
        private void InitApps()
        {
            foreach (var item in apps)
            {
                item.Init();
            }
        }

        /// <summary>
        /// Requires that no app is open; otherwise it logs an exception and leaves the current app
        /// as it is. All launch buttons stay disabled until CloseAppAction re-enables them.
        /// </summary>
        private void OpenAppAction(MobileApp app, bool force = false)
        {
            if (visibleApp != null)
            {
                UnityEngine.Debug.LogException(new Exception("Something went wrong, app " + visibleApp.name + " is already opened. Trying open " + app.name));
                return;
            }

            allAppButtons.ForEach(x => x.button.enabled = false);
            visibleApp = app;
            if (force)
            {
                visibleApp.ForceShow();
            }
            else
            {
                visibleApp.Show();
            }
        }

        #endregion

        /// <summary>
        /// The GameState flags are tested in the order Baking, Pizza, Sushi, and the first match
        /// wins. Views are fetched now, but opening waits AnimationLockTime, so the switch happens
        /// after HideWindow's top-bar transition; PinnedElement is read again inside each delayed
        /// call.
        /// </summary>
        private void CheckPinnedRecipe()
        {
            if (PinnedElement == null)
            {
                return;
            }

            var gameState = LanleTix.Singleton<GameManager>.Me.GameState;
            if (gameState.HasFlag(GameState.Baking))
            {
                var recipeView = GetView<Bakedex.Bakedex, Bakedex.RecipeDetailsView>();

                Game.Coroutines.StartWaitForSeconds(() =>
                {
                    ForceOpenApp<Bakedex.Bakedex, Bakedex.RecipeDetailsView>();
                    virtualCursor.Hide();
                    recipeView.SetData(PinnedElement.ID);
                }, AnimationLockTime);
            }
            else if (gameState.HasFlag(GameState.Pizza))
            {
                // In pizza mode a pinned recipe opens recipe details, and a pinned order opens
                // archived order details.
                if (PinnedElement is PizzaRecipeBase)
                {
                    var recipeApp = GetApp<PizzaRecipesApp>();
                    var recipeView = recipeApp.GetView<Pizza.GUI.PhoneUI.RecipeDetailsView>();

                    Game.Coroutines.StartWaitForSeconds(() =>
                    {
                        ForceOpenApp<PizzaRecipesApp, Pizza.GUI.PhoneUI.RecipeDetailsView>();
                        recipeApp.ToggleDetailsPinnedView(true);
                        recipeView.PrepareRecipeDetails(PinnedElement as PizzaRecipeBase);
                    }, AnimationLockTime);
                }
                else if (PinnedElement is PizzaOrder)
                {
                    var app = GetApp<OrdersApp>();
                    var view = GetView<ArchivedOrderDetailsView>();

                    Game.Coroutines.StartWaitForSeconds(() =>
                    {
                        ForceOpenApp<OrdersApp, ArchivedOrderDetailsView>();
                        app.ToggleDetailsPinnedView(true);
                        view.SetData(PinnedElement as PizzaOrder);
                    }, AnimationLockTime);
                }
            }
            else if (gameState.HasFlag(GameState.Sushi))
            {
                // Unlike the other branches, the sushi view is prepared before its app is
                // force-opened.
                if (PinnedElement is RecipeDetailsData data)
                {
                    var recipeView = GetView<SushiRecipesApp, Sushi.GUI.Phone.RecipeDetailsView>();
                    Game.Coroutines.StartWaitForSeconds(() =>
                    {

                        recipeView.SetPinnedView(true);
                        recipeView.PrepareRecipeDetails(data);
                        ForceOpenApp<SushiRecipesApp, Sushi.GUI.Phone.RecipeDetailsView>();
                    }, AnimationLockTime);
                }
            }
        }

        private void ToggleCanvas(bool active)
        {
            // A closed phone keeps rendering at sorting order -1 but takes no clicks or
            // interaction.
            thisCanvas.sortingOrder = active ? 1 : -1;
            thisCanvasGroup.interactable = active;
            thisCanvasGroup.blocksRaycasts = active;
        }




        /// <summary>
        /// Joystick hints are shown every frame. RightClick follows the same chain as BackAction,
        /// while UICancel skips the view's Back step. A short Toggle release hides the phone to the
        /// top bar, and reaching the hold threshold hides it fully and closes the window without
        /// waiting for release: release at 0.4 s goes to the top bar, holding for 1.44 s goes to
        /// hidden.
        /// </summary>
        private void HandleInputForFullView()
        {
            if (Game.Input.JoystickControl)
            {
                if (visibleApp == null)
                {
                    Game.Input.Accept.ShowUIHint("button_open");
                }

                Game.Input.RightClick.ShowUIHint("button_close");
            }

            if (Game.Input.SpecialAction.GetButtonDown() && CurrentApp != null)
            {
                CurrentApp.CurrentView.TogglePinRecipe();
            }

            if (Game.Input.RightClick.GetButtonDown())
            {
                if (visibleApp?.CurrentView.Back() != true
                    && !CloseAppAction())
                {
                    HideWindow();
                }
            }
            else if (Game.Input.UICancel.GetButtonDown())
            {
                if (!CloseAppAction())
                {
                    HideWindow();
                }
            }

            if (checkHoldKey)
            {
                if (Game.Input.Toggle.GetButton())
                {
                    holdKeyTime += Time.deltaTime;
                }

                if (Game.Input.Toggle.GetButtonUp() || holdKeyTime >= toggleKeyHoldTimeToHideUI)
                {
                    if (holdKeyTime < toggleKeyHoldTimeToHideUI)
                    {
                        HideWindow();
                    }
                    else
                    {
                        AnimateAnyToHidden();
                        CloseWindow();
                    }
                    holdKeyTime = 0f;
                    checkHoldKey = false;
                }
            }
        }


        /// <summary>
        /// Acts only after a Toggle press and when CanOpenPhone holds. A short press opens full
        /// view; a long hold goes to hidden without opening the window.
        /// </summary>
        private void HandleInputForOnlyTopBar()
        {
            if (!checkHoldKey || !CanOpenPhone)
            {
                return;
            }
            if (Game.Input.Toggle.GetButton())
            {
                holdKeyTime += Time.deltaTime;
            }
            if (Game.Input.Toggle.GetButtonUp() || holdKeyTime >= toggleKeyHoldTimeToHideUI)
            {
                if (holdKeyTime < toggleKeyHoldTimeToHideUI)
                {
                    AnimateOnlyTopBarToFullView();
                    OpenWindow();
                }
                else
                {
                    AnimateAnyToHidden();
                }

                holdKeyTime = 0f;
                checkHoldKey = false;
            }
        }

        private void HandleInputForHidden()
        {
            if (!checkHoldKey || !CanOpenPhone)
            {
                return;
            }

            // Reacts on the press itself, with no hold timing. A press made during the lock is not
            // acted on later, because GetButtonDown is false by then.
            if (Game.Input.Toggle.GetButtonDown())
            {
                AnimateHiddenToAny();
                checkHoldKey = false;
            }
        }

        private void HandleInputForNotificationView()
        {
            // Hides the notification panel at once and opens straight into full view.
            if (Game.Input.Toggle.GetButtonDown() && CanOpenPhone)
            {
                notificationPanel.ForceHide();
                OpenWindow();
                AnimateNotificationViewToFullView();
            }
        }

        private void SetPhoneState(PhoneState newState)
        {
            // PreviousState updates only on a real change, so re-entering the same state keeps the
            // older previous state; the lock is applied either way.
            if (State != newState)
            {
                PreviousState = State;
                State = newState;
            }

            AnimationLocked = true;
            // Uses realtime, so the lock still ends while time scale is 0.
            Game.Coroutines.StartWaitForSecondsRealtime(OnAnimationCompleted, AnimationLockTime);
        }

        private void OnAnimationCompleted()
        {
            AnimationLocked = false;
            // Once the phone settles in the top bar or hidden, the open app is told that the phone
            // is hidden.
            if (State == PhoneState.OnlyTopBar || State == PhoneState.Hidden)
            {
                if (CurrentApp != null)
                {
                    CurrentApp.OnPhoneHidden();
                }
            }
        }

        private void AnimateOnlyTopBarToFullView()
        {
            SetPhoneState(PhoneState.FullView);

            phoneAnimator.SetBool(BoolOnlyTopBar, false);
            phoneAnimator.SetBool(BoolFullView, true);
        }

        private void AnimateFullViewToOnlyTopBar()
        {
            SetPhoneState(PhoneState.OnlyTopBar);

            phoneAnimator.SetBool(BoolOnlyTopBar, true);
            phoneAnimator.SetBool(BoolFullView, false);
        }

        /// <summary>
        /// Clears every other state bool, so this works from any state, and turns off phone
        /// scrolling.
        /// </summary>
        public void AnimateAnyToHidden()
        {
            SetPhoneState(PhoneState.Hidden);

            phoneAnimator.SetBool(BoolFullView, false);
            phoneAnimator.SetBool(BoolOnlyTopBar, false);
            phoneAnimator.SetBool(BoolNotificationView, false);

            phoneAnimator.SetBool(BoolHidden, true);
            Game.Input.PhoneScrollable = false;
        }

        /// <summary>
        /// PreviousState is the state before Hidden. A long hold from the top bar therefore returns
        /// to the top bar on the next press, while coming from full view reopens the window in full
        /// view.
        /// </summary>
        public void AnimateHiddenToAny()
        {
            Game.Input.PhoneScrollable = true;
            switch (PreviousState)
            {
                default:
                    break;
                case PhoneState.NotificationView:
                case PhoneState.OnlyTopBar:
                    AnimateHiddenToOnlyTopBar();
                    break;
                case PhoneState.FullView:
                case PhoneState.Hidden:
                    OpenWindow();
                    AnimateHiddenToFullView();
                    break;
            }
        }

        private void AnimateHiddenToFullView()
        {
            phoneAnimator.SetBool(BoolHidden, false);
            phoneAnimator.SetBool(BoolFullView, true);
            phoneAnimator.SetBool(BoolOnlyTopBar, false);

            SetPhoneState(PhoneState.FullView);
        }

        private void AnimateHiddenToOnlyTopBar()
        {
            phoneAnimator.SetBool(BoolHidden, false);
            phoneAnimator.SetBool(BoolFullView, false);
            phoneAnimator.SetBool(BoolOnlyTopBar, true);

            SetPhoneState(PhoneState.OnlyTopBar);
        }

        private void AnimateOnlyTopBarToNotificationView()
        {
            SetPhoneState(PhoneState.NotificationView);

            phoneAnimator.SetBool(BoolOnlyTopBar, false);
            phoneAnimator.SetBool(BoolNotificationView, true);
        }

        /// <summary>
        /// PreviousState is the state before the notification, so hidden goes to notification and
        /// back to hidden; FullView and NotificationView both fall to the default case.
        /// </summary>
        private void AnimateNotificationPanelToAny()
        {
            phoneAnimator.SetBool(BoolNotificationMedium, false);
            phoneAnimator.SetBool(BoolNotificationBig, false);
            switch (PreviousState)
            {
                case PhoneState.OnlyTopBar:
                    AnimateNotificationViewToOnlyTopBar();
                    break;
                case PhoneState.Hidden:
                    AnimateNotificationViewToHidden();
                    break;
                default:
                    AnimateNotificationViewToFullView();
                    break;
            }
        }

        private void AnimateNotificationViewToOnlyTopBar()
        {
            SetPhoneState(PhoneState.OnlyTopBar);

            phoneAnimator.SetBool(BoolNotificationView, false);
            phoneAnimator.SetBool(BoolOnlyTopBar, true);
        }

        private void AnimateNotificationViewToHidden()
        {
            SetPhoneState(PhoneState.Hidden);

            phoneAnimator.SetBool(BoolNotificationView, false);
            phoneAnimator.SetBool(BoolHidden, true);
        }

        private void AnimateNotificationViewToFullView()
        {
            SetPhoneState(PhoneState.FullView);

            phoneAnimator.SetBool(BoolNotificationView, false);
            phoneAnimator.SetBool(BoolFullView, true);
        }

        private void AnimateHiddenToNotificationView()
        {
            SetPhoneState(PhoneState.NotificationView);

            phoneAnimator.SetBool(BoolHidden, false);
            phoneAnimator.SetBool(BoolNotificationView, true);
        }

        /// <summary>
        /// Null or empty names are ignored; any other name is passed to MasterAudio to play.
        /// </summary>
        public void PlaySound(string soundName)
        {
            if (!string.IsNullOrEmpty(soundName))
            {
                MasterAudio.PlaySound(soundName);
            }
        }
    }
}
