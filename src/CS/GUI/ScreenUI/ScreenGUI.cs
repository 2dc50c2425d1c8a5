/*
 * Drives an in-world screen UI as a singleton. Showing it locks the trigger, hands time pausing
 * and the side-menu refresh to that lock as a callback, and sets the stand's camera depth from the
 * screen's aspect ratio; hiding undoes most of this unless a stand lock is in progress. Windows
 * are switched through ShowOneWindow, which shows the chosen one and hides the other active ones.
 * A virtual cursor and the tooltip agents share a plane that is built in Awake and handed out in
 * Start, so that order matters. The controller-change handler is attached in Show and removed in
 * Hide, so cursor switching only happens while the screen is open.
 */
using CS.DailyQuests;
using CS.Quests;
using DG.Tweening;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI.ScreenUI
{
    public class ScreenGUI : MonoBehaviour, ISimpleHideable
    {
        [SerializeField]
        Vector2 _resolution;

        /// <summary>
        /// Passed to the virtual cursor as a getter lambda, so the cursor always reads the current
        /// serialized value.
        /// </summary>
        public Vector2 Resolution { get { return _resolution; } }

        /// <summary>
        /// Fraction of the screen height between the projected top and bottom transforms,
        /// recomputed in every Update even while closed; top at y=900 and bottom at y=180 on a
        /// 1080-pixel screen gives 0.667.
        /// </summary>
        public float ScreenHeightCoverage { get; private set; }

        [SerializeField]
        private List<ScreenGUIWindowBase> allWindows;
        public IReadOnlyList<ScreenGUIWindowBase> AllWindows
        {
            get { return allWindows; }
        }

        [SerializeField] Transform top, topForward, bottom; // Required top and bottom of screen to calculate the closenes of it to the camera
        [SerializeField] ScreenGUITrigger starter;          // To lock it down when closed
        [SerializeField] GraphicRaycaster gRaycaster;
        public GraphicRaycaster Raycaster { get { return gRaycaster; } }

        [SerializeField] Text timerText;
        [SerializeField] GameObject locker;

        public WorldSpaceVirtualCursor virtualCursor;

        public Transform iconHinge;

        [SerializeField] ScreenGUISideMenu sideMenu;

        public Sprite restaurantLogo;

        /// <summary>
        /// Assigned in Awake and cleared in OnDestroy; side buttons reach the screen through it, so
        /// only one instance can be addressed at a time.
        /// </summary>
        public static ScreenGUI Me { get; private set; }

        public bool IsActive { get; private set; }
        /// <summary>
        /// Mirrors the locker object's active state; it reads false when the locker is missing, and
        /// setting it does nothing then.
        /// </summary>
        public bool Locked
        {
            get
            {
                return (locker != null && locker.gameObject != null && locker.gameObject.activeSelf);
            }
            set
            {
                if (locker != null && locker.gameObject != null)
                    locker.gameObject.SetActive(value);
            }
        }

        //new tooltip stuff
        Plane aimingPlane;

        /// <summary>
        /// Each agent receives the shared aiming plane and the virtual cursor in Start.
        /// </summary>
        [SerializeField]
        TooltipAgentWithVirtualCursor[] tooltips;

        [SerializeField]
        Transform standTransform;    //assign to stand transform (not diner's one) ! ! !

        // Direct de warldspace camera distance on 16:9 resolution
        const float cameraDistanceAt16by9 = -0.065f;
        /// <summary>
        /// Local Z of the stand at wide screens and at the narrow end;
        /// MatchCameraPositionToAspectRatio reaches this value at a ratio of 1.2.
        /// </summary>
        const float cameraDistanceAt5by4 = -0.15f;

        // -=- Events -=-
        public static event Action OnOpen;
        /// <summary>
        /// Static events, so subscribers stay attached across scene instances until they
        /// unsubscribe.
        /// </summary>
        public static event Action OnClose;

        #region UNITY_METHODS

        void Awake()
        {
            Me = this;
            // The plane passes through top, and its normal points from top toward topForward;
            // Start needs it, so it must be built here first.
            aimingPlane = new Plane((topForward.position - top.position).normalized, top.position);
        }

        void Start()
        {
            starter.Unlock(true);
            IsActive = false;

            // The text is painted once right away, so it is not empty until the first minute tick.
            Game.CurrentGameService.Time.Register(TimeEventType.NextMinute, UpdateTime);
            UpdateTime(Game.CurrentGameService.Time);

            if (virtualCursor == null)
            {
                virtualCursor = GetComponentInChildren<WorldSpaceVirtualCursor>();
            }

            // Resolution and lock state are passed as delegates, so the cursor sees their current
            // values rather than a snapshot.
            virtualCursor.Init(Raycaster, () => { return Resolution; }, () => { return Locked; }, false);

            foreach (var tooltip in tooltips)
            {
                tooltip.plane = aimingPlane;
                tooltip.virtualCursor = virtualCursor;
            }

            // The side menu is refreshed without clicking a default button, half a second after
            // start.
            StartCoroutine(DelayedLaptopMenuRefresh());
        }

        IEnumerator DelayedLaptopMenuRefresh()
        {
            yield return new WaitForSeconds(0.5f);
            sideMenu.RefreshView(false);
        }

        private void OnDestroy()
        {
            // When Time is already null, the ?. skips unregistering.
            Game.CurrentGameService.Time?.Unregister(TimeEventType.NextMinute, UpdateTime);
            Me = null;
        }

        void Update()
        {
            if (IsActive && Player.Me.HasAbilityForSchool(PlayerActionAbility.RightClickNotebook))
            {
                sideMenu.TutorialClose.Show();
                if (Game.Input.RightClick.GetButtonDown())
                {
                    // The screen only closes if every window allows it; an empty list also passes,
                    // because TrueForAll returns true.
                    if (allWindows.TrueForAll(x => x.CanHide)) Hide();
                }
            }
            else
            {
                sideMenu.TutorialClose.Hide();
            }

            Vector3 pos1 = Camera.main.WorldToScreenPoint(top.position);
            Vector3 pos2 = Camera.main.WorldToScreenPoint(bottom.position);
            ScreenHeightCoverage = (pos1.y - pos2.y) / Screen.height;
        }

        #endregion UNITY_METHODS

        /// <summary>
        /// A null argument hides every active window. Otherwise the given window is shown, even if
        /// it is already active, and every other active window is hidden. If the given window is
        /// not in the list, everything is hidden and nothing is shown. Null entries are skipped.
        /// </summary>
        public void ShowOneWindow(ScreenGUIWindowBase ish)
        {
            foreach (ScreenGUIWindowBase window in allWindows)
            {
                if (window != null)
                {
                    if (ish == null)
                    {
                        if (window.IsActive)
                            window.Hide();
                        continue;
                    }

                    if (window == ish) window.Show();
                    else if (window.IsActive) window.Hide();
                }
            }
        }

        /// <summary>
        /// Each active window is hidden and shown again, so its Show logic reruns; the restaurant
        /// info window uses this to reload its statistics.
        /// </summary>
        public void RefreshOpened()
        {
            foreach (var window in allWindows)
            {
                if (window.IsActive)
                {
                    window.Hide();
                    window.Show();
                }
            }
        }

        public void Show()
        {
            if (Game.CurrentClassicGameService.DailyQuests.HasQuests)
            {
                // The daily quests panel is closed while the screen is open and reopened in Hide.
                DailyQuestsPanel.Me.Toggle(false);
            }

            starter.Lock(() =>
            {
                GameManager.Me.PauseTimeScale();
                sideMenu.RefreshView(true);
            }
            , 0.3f);

            IsActive = true;
            // This is recomputed on every open, so a resolution change since the last open is
            // picked up.
            MatchCameraPositionToAspectRatio();

            if (Game.Input.KeyboardControl)
            {
                GUIGenericWindow.CheckCursor(false);
            }

            QuestsPanel.Me.MinimizeToLastState();

            // Each Show adds one subscription and Hide removes one, so the two calls must
            // alternate, as Toggle ensures.
            Game.Input.OnControllerChanged += OnControllerChange;
            OnOpen?.Invoke();
        }

        /// <summary>
        /// During a stand lock the screen stays active and its windows stay open, but the locker is
        /// still shown, daily quests come back, the controller handler is removed and OnClose
        /// fires.
        /// </summary>
        public void Hide()
        {
            // Do not close the window if we are locking for stand
            if (!Stand.LockedStand.locking)
            {
                starter.Unlock(false);
                IsActive = false;
                GUIGenericWindow.CheckCursor(false); // force false if it wasen't take care of "everything should be closed on ESC pressed" scenario

                QuestsPanel.Me.MaximizeToLastState();
                ShowOneWindow(null); // None of the windows are active for opening the customize menu
            }
            // The locker is enabled in both branches.
            Locked = true;

            if (Game.CurrentClassicGameService.DailyQuests.HasQuests)
            {
                DailyQuestsPanel.Me.Toggle(true);
            }

            Game.Input.OnControllerChanged -= OnControllerChange;
            OnClose?.Invoke();
        }

        public void Toggle()
        {
            if (IsActive) Hide();
            else Show();
        }

        /// <summary>
        /// Only Z changes. A ratio of 1.777 or wider gives -0.065. At 4:3 (1.333) the factor is
        /// (1.777-1.333)/0.577 ≈ 0.77, so Z ≈ -0.065 + 0.77×(-0.085) ≈ -0.130. Ratios below 1 are
        /// raised to 1, which gives a factor of about 1.35 and Z ≈ -0.180. Because the
        /// interpolation is unclamped, it goes past the narrow constant.
        /// </summary>
        public void MatchCameraPositionToAspectRatio()
        {
            float ratio = (float)Screen.width / Screen.height;
            Vector3 cameraPosition = standTransform.localPosition;
            if (ratio >= 1.777f)
            {
                cameraPosition.z = cameraDistanceAt16by9;
            }
            else
            {
                if (ratio < 1f)
                {
                    ratio = 1f;
                }

                float lerpingFactor = (1.777f - ratio) / (1.777f - 1.2f);
                cameraPosition.z = Mathf.LerpUnclamped(cameraDistanceAt16by9, cameraDistanceAt5by4, lerpingFactor);
            }

            standTransform.localPosition = cameraPosition;
        }

        void UpdateTime(ITimeService tm)
        {
            timerText.text = tm.GetHourMinuteString();
        }

        /// <summary>
        /// Returns where the main camera's ray through a screen position meets the plane. For a
        /// parallel ray Unity reports a distance of 0, so the ray origin comes back. A plane behind
        /// the camera gives a negative distance, and the point then lies behind the camera.
        /// </summary>
        public static Vector3 CastScreenSpaceOnPlane(Plane plane, Vector3 position)
        {
            Ray ray = Camera.main.ScreenPointToRay(position);
            plane.Raycast(ray, out float factor);
            return ray.origin + ray.direction * factor;
        }

        /// <summary>
        /// Keyboard and mouse hide the virtual cursor, while joystick and custom controllers centre
        /// it. Any other controller type changes neither cursor.
        /// </summary>
        private void OnControllerChange(ControllerType type)
        {
            switch (type)
            {
                case ControllerType.Keyboard:
                case ControllerType.Mouse:
                    virtualCursor.Hide();
                    Game.KitchenServices.KitchenInput.SetCursor(false, true);
                    break;
                case ControllerType.Joystick:
                case ControllerType.Custom:
                    virtualCursor.ShowAtCenter();
                    Game.KitchenServices.KitchenInput.SetCursor(true, false);
                    break;
            }
        }
    }
}
