/*
 * Base class for one screen inside a phone app. Show and Hide slide the movable content
 * horizontally by 1080 units over the phone's toggle time, while the static content is switched on
 * or off at once; ForceShow and ForceHide do the same with no slide. Every show or hide path also
 * raises its matching callback and tells the mobile notifications service which view toggled.
 * Subclasses hook in through InitView, OnShowView, OnHideView and the virtual flags, and Back uses
 * either a one-shot custom action or a linked previous view.
 */
using System;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Baking.GUI.PhoneUI
{
    public class MobileAppView : UIBehaviour, CS.GUI.IGUIInitializable, IMobileView
    {
        [SerializeField]
        MobileAppView viewToLeft;
        [SerializeField]
        MobileAppView viewToRight;
        [SerializeField]
        MobileAppView viewOnBack;
        [SerializeField]
        RectTransform staticContent;
        [SerializeField]
        RectTransform movableContent;
        [SerializeField]
        AutoLocalizedText viewNameText;

        [SerializeField]
        string viewNameLocID;

        public Action<bool> OnShow;
        public Action<bool> OnHide;

        public Action OnForceShow;
        public Action OnForceHide;

        public Action CustomActionOnBack;
        protected ScrollRect scrollRect;

        protected virtual bool LockScrollOnShow => true;

        public IMobileApp ParentApp { get; set; }
        public IMobileView ViewToLeft => viewToLeft;
        public IMobileView ViewToRight => viewToRight;
        /// <summary>
        /// The setter casts, so assigning an IMobileView that is not a MobileAppView throws
        /// InvalidCastException.
        /// </summary>
        public IMobileView ViewOnBack { get => viewOnBack; set => viewOnBack = (MobileAppView)value; }
        public RectTransform StaticContent => staticContent;
        public RectTransform MovableContent => movableContent;

        public bool Initialized { get; set; }
        public virtual bool HideOnPhoneClose => false;
        protected virtual bool ShouldDisplayVirtualCursor => true;

        /// <summary>
        /// A view counts as active while its movable content is active in the hierarchy, which
        /// includes the time a Hide slide is still running.
        /// </summary>
        public bool Active
        {
            get
            {
                return movableContent.gameObject.activeInHierarchy;
            }
        }

        protected override void OnEnable()
        {
            Game.Input.OnControllerChanged += OnControllerChanged;
        }

        protected override void OnDisable()
        {
            Game.Input.OnControllerChanged -= OnControllerChanged;
        }

        /// <summary>
        /// Ignored for inactive views. With a joystick the virtual cursor is shown only outside the
        /// Pizza and PizzaSandbox states, and in those states nothing changes; without a joystick,
        /// or when the view opts out, it is hidden.
        /// </summary>
        private void OnControllerChanged(ControllerType controllerType)
        {
            if (!Active)
            {
                return;
            }

            if (Game.Input.JoystickControl && ShouldDisplayVirtualCursor)
            {
                if (Singleton<GameManager>.Me.GameState != GameState.Pizza
                    && Singleton<GameManager>.Me.GameState != GameState.PizzaSandbox)
                {
                    PhoneController.Me.VirtualCursor.Show();
                }
            }
            else
            {
                PhoneController.Me.VirtualCursor.Hide();
            }
        }

        /// <summary>
        /// Runs InitView at most once; later calls return early.
        /// </summary>
        public void Init()
        {
            if (Initialized)
            {
                return;
            }
            InitView();
            Initialized = true;
        }

        public void SetParentApp(MobileApp app)
        {
            ParentApp = app;
        }

        protected virtual void InitView()
        {
            // Includes inactive children, so a scroll rect under disabled content is still found.
            scrollRect = GetComponentInChildren<ScrollRect>(true);
            if (viewNameText != null)
            {
                viewNameText.text = viewNameLocID;
            }
        }

        protected virtual void OnHideView()
        {
            staticContent?.gameObject.SetActive(false);
        }

        public virtual void Hide(bool toRight)
        {
            OnHideView();

            // Both axes are reset to zero before sliding out, so the slide always starts from the
            // centred position.
            movableContent.anchoredPosition = Vector2.zero;
            // Positive 1080 exits to the right, negative to the left; the content is deactivated
            // only when the tween completes.
            movableContent.DOAnchorPosX(toRight ? 1080 : -1080, PhoneController.Me.AppToggleTime).OnComplete(() => movableContent.gameObject.SetActive(false));
            OnHide?.Invoke(toRight);
            Game.KitchenServices.MobileNotifications.OnToggleViewAction(this);
        }

        public void ForceHide()
        {
            OnHideView();

            movableContent?.gameObject.SetActive(false);
            OnForceHide?.Invoke();
            Game.KitchenServices.MobileNotifications.OnToggleViewAction(this);
        }

        protected virtual void OnShowView()
        {
            staticContent?.gameObject.SetActive(true);
            movableContent?.gameObject.SetActive(true);

            // Errors while showing the cursor are logged instead of thrown, so the view still
            // opens.
            try
            {
                if (Game.Input.JoystickControl && ShouldDisplayVirtualCursor && Singleton<GameManager>.Me.GameState != GameState.Pizza && Singleton<GameManager>.Me.GameState != GameState.PizzaSandbox)
                {
                    PhoneController.Me.VirtualCursor.Show();
                }
            }
            catch (Exception)
            {
                Debug.LogError("EventSystem on open Mobile App View occured a problem");
            }
        }

        /// <summary>
        /// Tweens the content to the y it already has over 0.3 s, which holds the scroll position
        /// in place for that time.
        /// </summary>
        private void ScrollLockRoutine()
        {
            if (scrollRect == null)
            {
                return;
            }

            var lockedPos = scrollRect.content.transform.localPosition.y;
            scrollRect.content.transform.DOLocalMoveY(lockedPos, 0.3f);
        }

        public virtual void Show(bool fromRight = true)
        {
            OnShowView();

            // Kills any running tween on this content first, so a pending Hide completion cannot
            // deactivate the view just shown.
            DOTween.Kill(movableContent);
            // Starts just off-screen on the chosen side, keeping y, then slides to x = 0; for
            // example fromRight true goes from 1080 to 0.
            movableContent.anchoredPosition = new Vector2(fromRight ? 1080 : -1080, movableContent.anchoredPosition.y);
            movableContent.DOAnchorPosX(0, PhoneController.Me.AppToggleTime);

            OnShow?.Invoke(fromRight);
            Game.KitchenServices.MobileNotifications.OnToggleViewAction(this);
        }

        public virtual void ForceShow()
        {
            OnShowView();
            DOTween.Kill(movableContent);
            movableContent.anchoredPosition = new Vector2(0, movableContent.anchoredPosition.y);
            OnForceShow?.Invoke();
            Game.KitchenServices.MobileNotifications.OnToggleViewAction(this);

            if (LockScrollOnShow)
            {
                ScrollLockRoutine();
            }
        }

        /// <summary>
        /// Returns true when the back press was handled. A custom action takes priority and is
        /// cleared after running, so it fires once; otherwise the linked back view slides in from
        /// the left.
        /// </summary>
        public virtual bool Back()
        {
            if (CustomActionOnBack != null)
            {
                CustomActionOnBack?.Invoke();
                CustomActionOnBack = null;
                return true;
            }

            if (viewOnBack != null)
            {
                viewOnBack.Show(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inspector context-menu helper that flips both contents according to the movable
        /// content's own active flag.
        /// </summary>
        [ContextMenu("Toggle View")]
        protected void ToggleViewInEditor()
        {
            bool isVisible = movableContent.gameObject.activeSelf;
            movableContent?.gameObject.SetActive(!isVisible);
            staticContent?.gameObject.SetActive(!isVisible);
        }

        public virtual void Refresh()
        {

        }

        public virtual void TogglePinRecipe()
        {
        }

        /// <summary>
        /// The cancel hint always shows; the accept hint uses customHintAccept unless it is null or
        /// empty, in which case the default key is used.
        /// </summary>
        protected internal void ShowHintsForGamepad(bool showAcceptButton = false, bool showBumpersHint = false, bool showYHint = false, string customHintAccept = "")
        {
            Game.Input.UICancel.ShowUIHint("tut_close");

            if (showAcceptButton)
            {
                string hint = customHintAccept.IsNullOrEmpty() ? "tut_gen_open" : customHintAccept;
                Game.Input.UIAccept.ShowUIHint(hint);
            }

            if (showBumpersHint)
            {
                Game.Input.RightShoulderButton.ShowUIHint("switch_pizza_controllerLayout_R");
                Game.Input.LeftShoulderButton.ShowUIHint("switch_pizza_controllerLayout_L");
            }

            if (showYHint)
            {
                Game.Input.UICancel2.ShowUIHint("dlc_pizza_display_ingredients_tooltip_enable");
            }
        }

        public virtual void OnPhoneHidden()
        {
        }
    }
}
