/*
 * Base class for hover popups that hide while the game is paused and come back afterwards. Each
 * paused frame, Update hides the popup and starts a redisplay coroutine unless one is already
 * pending; awaitReDisplaying is that guard. Hiding sets Game.Input.PhoneScrollable to true, and
 * redisplaying sets it to false. Subclasses overriding Update must call the base method to keep
 * this behaviour.
 */
namespace CS.GUI
{
    using System;
    using System.Collections;
    using UnityEngine;

    public abstract class GUIObjectHover : MonoBehaviour
    {
        [SerializeField]
        private RectTransform layoutRoot;

        private Coroutine awaitReDisplaying;

        public virtual float Width => layoutRoot.sizeDelta.x;
        public virtual float Height => layoutRoot.sizeDelta.y;

        public virtual Vector2 Position => transform.localPosition;

        protected RectTransform LayoutRoot => layoutRoot;

        public virtual bool IsShown => gameObject.activeSelf;

        public virtual bool ShouldForceVisible => false;

        protected virtual void Update()
        {
            if (GameManager.Paused)
            {
                Hide();

                if (awaitReDisplaying == null)
                {
                    // Runs on Game.Coroutines rather than this component because this GameObject
                    // is deactivated, and Unity stops coroutines owned by inactive objects.
                    awaitReDisplaying = Game.Coroutines.StartCoroutine(ReDisplayHover());
                }
                return;
            }
        }

        private IEnumerator ReDisplayHover()
        {
            yield return new WaitUntil(() => !GameManager.Paused);

            Game.Input.PhoneScrollable = false;
            gameObject.SetActive(true);

            // Cleared only after the popup is shown again, so a pause lasting many frames starts
            // just one coroutine.
            awaitReDisplaying = null;
        }

        public virtual void Hide()
        {
            Game.Input.PhoneScrollable = true;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Invokes the callback once on the frame the "next" input goes down: the left shoulder
        /// button with a joystick, otherwise ChangePickMode.
        /// </summary>
        protected void HandleHoverContentInput(Action callback = null)
        {
            bool nextButtonBeingPressed = false;

            if (Game.Input.JoystickControl)
            {
                nextButtonBeingPressed = Game.Input.LeftShoulderButton.GetButtonDown();
            }
            else
            {
                nextButtonBeingPressed = Game.Input.ChangePickMode.GetButtonDown(false);
            }
            
            if (nextButtonBeingPressed)
            {
                callback?.Invoke();
            }
        }
    }
}
