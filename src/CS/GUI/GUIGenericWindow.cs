/*
 * Base for windows that open and close with an optional alpha fade and slide. OpenWindow records
 * the resting position, registers the window in the static activeWindows list, updates the cursor,
 * selects a control, starts the fade-in coroutine, activates the object and raises the opening
 * events. CloseWindow raises the closing event, then either starts a fade-out coroutine that ends
 * in HideWindow or hides at once, and then raises the closed events. AnyWindowActive combines the
 * blocking windows in activeWindows with ScreenGUI and CheckoutStandTablet state, and CheckCursor
 * uses it to lock or show the cursor. showHideCoroutine marks a running show or hide; CloseWindow
 * is ignored while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CS.GUI.ScreenUI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public abstract class GUIGenericWindow : MonoBehaviour
    {
        /// <summary>
        /// While this window is in activeWindows, setting this makes AnyWindowActive true.
        /// </summary>
        public bool blockInput = false;
        public Selectable selectOnOpen;
        CanvasGroup cvGroup;
        
        /// <summary>
        /// Shared by every window. IsActive checks membership here, and entries are removed in
        /// HideWindow and OnDestroy.
        /// </summary>
        public static List<GUIGenericWindow> activeWindows = new List<GUIGenericWindow>();
        
        /// <summary>
        /// moveInOffset is where a slide-in starts relative to the resting position; moveOutOffset
        /// is where a slide-out heads.
        /// </summary>
        public Vector3 moveInOffset, moveOutOffset;

        /// <summary>
        /// Used as the length of both fades and both slides.
        /// </summary>
        public float fadeInTime;
        /// <summary>
        /// FadeIn/FadeOut animate alpha, and MoveFadeIn/MoveFadeOut slide the transform; any one of
        /// a pair starts the matching coroutine.
        /// </summary>
        public bool FadeIn, FadeOut, MoveFadeIn, MoveFadeOut;
        
        public event Action WindowClosing;
        public event Action WindowOpening;
        public event Action WindowOpened;
        public event Action WindowClosed;

        public event Action FadeOutEnded;

        /// <summary>
        /// Non-null from the start of a show or hide coroutine until its last step clears it.
        /// </summary>
        protected Coroutine showHideCoroutine;
        
        protected CanvasGroup CanvasGroup
        {
            get
            {
                // Fetched lazily, and added if the object has none, so the fade code always has a
                // group to work on.
                if (this.cvGroup.IsNull())
                {
                    this.cvGroup = GetComponent<CanvasGroup>();
                    if (this.cvGroup.IsNull())
                    {
                        this.cvGroup = gameObject.AddComponent<CanvasGroup>();
                    }
                }
                return this.cvGroup;
            }
        }

        /// <summary>
        /// Captured on each open; slides return to it and the end of a fade-out restores it.
        /// </summary>
        Vector3 windowStartingPosition;
        protected virtual bool CanBeShown => true;
        
        protected virtual bool ShouldHideCursorForJoystick => false;

        bool ShouldFadeIn => FadeIn || MoveFadeIn;
        bool ShouldFadeOut => FadeOut || MoveFadeOut;
        public bool FullyVisible
        {
            get
            {
                var result = this.gameObject.activeInHierarchy;
                if (this.CanvasGroup.IsNotNull())
                {
                    // Requires alpha to be exactly 1, so a window still fading in does not count
                    // as fully visible.
                    result = result && CanvasGroup.alpha == 1f;
                }
                return result;
            }
        }

        public static event Action AnyWindowOpened;
        public static event Action AnyWindowClosed;
        public static bool AnyWindowActive
        {
            get
            {
                bool prefabWindow = false;
                // Only windows with blockInput count here; one is enough to return true.
                foreach (var window in activeWindows)
                {
                    if (window.blockInput)
                    {
                        return true;
                    }
                }

                // With no blocking window, a visible ScreenGUI or a non-idle checkout tablet still
                // counts as an active window.
                prefabWindow = ScreenGUI.Me.IsNotNull() && ScreenGUI.Me.IsActive;

                return prefabWindow || !CheckoutStandTablet.Idle;
            }
        }
        public bool IsActive => activeWindows.Contains(this);

        public virtual void OpenWindow()
        {
            if (!this.CanBeShown)
            {
                return;
            }
            this.OnWindowOpening();
            windowStartingPosition                               = transform.localPosition;
            // Alpha starts at 0 only for FadeIn; with MoveFadeIn alone the window is opaque and
            // only slides.
            CanvasGroup.alpha           = FadeIn ? 0f : 1f;

            // Guards against duplicate entries when OpenWindow is called on a window that is
            // already open.
            if (!activeWindows.Contains(this))
            {
                activeWindows.Add(this);
            }

            // Runs after registration so that AnyWindowActive already sees this window.
            CheckCursor(this.ShouldHideCursorForJoystick);
            
            if (this.selectOnOpen.IsNotNull() && this.selectOnOpen.IsActive())
            {
                selectOnOpen.Select();
            }

            if (ShouldFadeIn)
            {
                // Replaces any show/hide coroutine already running, including a fade-out in
                // progress.
                this.StartNewShowHideCoroutine(ShowWindowWithAlphaFadeIn());
            }
            
            gameObject.SetActive(true);
            this.OnWindowOpened();
        }

        protected void StopCurrentShowHideCoroutine()
        {
            if (this.showHideCoroutine.IsNotNull())
            {
                Game.Coroutines.StopCoroutine(this.showHideCoroutine);
                this.showHideCoroutine = null;
            }
        }

        private void StartNewShowHideCoroutine(IEnumerator coroutine)
        {
            this.StopCurrentShowHideCoroutine();
            this.showHideCoroutine = Game.Coroutines.StartCoroutine(coroutine);
        }

        protected virtual void OnWindowOpening()
        {
            this.WindowOpening?.Invoke();
        }

        protected virtual void OnWindowOpened()
        {
            this.WindowOpened?.Invoke();
            
            AnyWindowOpened?.Invoke();
        }
        
        public virtual void HideWindow()
        {
            // Deactivates immediately and raises no events; CloseWindow wraps this with the
            // closing and closed events.
            gameObject.SetActive(false);
            activeWindows.Remove(this);
            
            // Runs after removal so the cursor reflects only the windows still open.
            CheckCursor(this.ShouldHideCursorForJoystick);
        }
        
        public virtual void CloseWindow()
        {
            // A close requested during any show/hide coroutine, including a fade-in, is dropped
            // rather than queued.
            if (this.showHideCoroutine != null)
            {
                return;
            }
            
            this.OnWindowClosing();
            if (ShouldFadeOut)
            {
                this.StartNewShowHideCoroutine(CloseWindowWithAlphaFadeOut());
            }
            else
            {
                this.HideWindow();
            }
            // WindowClosed fires right after the fade-out starts, before the window is actually
            // hidden; FadeOutEnded marks the real end.
            this.OnWindowClosed();
        }

        protected virtual void OnWindowClosing()
        {
            this.WindowClosing?.Invoke();
        }

        protected virtual void OnWindowClosed()
        {
            this.WindowClosed?.Invoke();
            AnyWindowClosed?.Invoke();
        }

        /// <summary>
        /// By default the cursor is locked and hidden when no window is active, and unlocked and
        /// shown otherwise. With shouldHideForJoystick, joystick control keeps it locked and hidden
        /// even while windows are open.
        /// </summary>
        public static void CheckCursor(bool shouldHideForJoystick = false)
        {
            if (!shouldHideForJoystick)
            {
                Game.KitchenServices.KitchenInput.CursorLocked = !AnyWindowActive;
                Game.KitchenServices.KitchenInput.CursorVisible = AnyWindowActive;
                
                return;
            }

            Game.KitchenServices.KitchenInput.CursorLocked = Game.Input.JoystickControl || !AnyWindowActive;
            Game.KitchenServices.KitchenInput.CursorVisible = !Game.Input.JoystickControl && AnyWindowActive;
        }

        /// <summary>
        /// Locks and hides the cursor without consulting any window state.
        /// </summary>
        protected static void HideCursor()
        {
            Game.KitchenServices.KitchenInput.CursorLocked = true;
            Game.KitchenServices.KitchenInput.CursorVisible = false;
            
            return;
        }

        /// <summary>
        /// Relies on Unity's object-to-bool conversion, so it returns false when there is no
        /// EventSystem or nothing is selected. GetComponentInParent also checks the selected object
        /// itself.
        /// </summary>
        public static bool SelectedObjectIsAChildOf<T>() 
            => UnityEngine.EventSystems.EventSystem.current
               && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject
               && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponentInParent<T>().IsNotNull();

        public static bool SelectedObjectHasComponent<T>() 
            => UnityEngine.EventSystems.EventSystem.current
               && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject
               && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<T>().IsNotNull();

        /// <summary>
        /// Keeps the static list from holding a destroyed window.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (activeWindows.Contains(this))
            {
                activeWindows.Remove(this);
            }
        }

        protected virtual void OnFadeOutEnded()
        {
            FadeOutEnded?.Invoke();
        }

        IEnumerator ShowWindowWithAlphaFadeIn()
        {
            // Input stays off until the fade finishes, so a half-visible window cannot be clicked.
            CanvasGroup.interactable = false;
            if (MoveFadeIn)
            {
                // Jumps out by the offset and tweens back to the recorded position over
                // fadeInTime, alongside the alpha loop.
                transform.localPosition += moveInOffset;
                transform.DOLocalMove(windowStartingPosition, fadeInTime);
            }

            if (this.FadeIn)
            {
                while (CanvasGroup.alpha < 1f)
                {
                    // About 1/fadeInTime of alpha per second; with fadeInTime 0.5 at 60 fps,
                    // roughly 0.033 per frame, or about 30 frames.
                    CanvasGroup.alpha += Time.unscaledDeltaTime / fadeInTime;
                    yield return null;
                }
            }
            
            // With MoveFadeIn only, this runs in the first frame while the slide tween is still
            // moving.
            CanvasGroup.interactable = true;
            this.showHideCoroutine = null;
        }

        IEnumerator CloseWindowWithAlphaFadeOut()
        {
            CanvasGroup.interactable = false;
            yield return null;
            // The slide target is the current position plus moveOutOffset, taken one frame after
            // interaction is turned off.
            var tw = MoveFadeOut ? transform.DOLocalMove(transform.localPosition + moveOutOffset, fadeInTime) : null;

            if (FadeOut)
            {
                while (CanvasGroup.alpha > 0f)
                {
                    CanvasGroup.alpha -= Time.unscaledDeltaTime / fadeInTime;
                    yield return null;
                }
            }

            // The tween is stopped here so it cannot keep moving the window after the position is
            // reset below.
            if (tw.IsNotNull())
            {
                tw.Kill();
            }

            yield return null;
            // Restores the resting position so the next open records the correct start.
            transform.localPosition        = windowStartingPosition;
            this.OnFadeOutEnded();
            HideWindow();
            // Cleared last, so CloseWindow accepts new requests only after the window is hidden.
            this.showHideCoroutine = null;
        }
    }
}
