/*
 * A selectable that, under joystick control, hands selection on to RedirectionTarget at the end of
 * the frame. With other input, OnSelect returns without selecting.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pizza
{
    public class GUISelectRedirector : Selectable
    {
        public GameObject RedirectionTarget { get; set; }

        /// <summary>
        /// Created once in Start and reused by every redirect coroutine.
        /// </summary>
        private WaitForEndOfFrame waitForEndOfFrame;

        protected override void Start()
        {
            base.Start();
            waitForEndOfFrame = new WaitForEndOfFrame();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            if (!Game.Input.JoystickControl)
            {
                return;
            }

            base.OnSelect(eventData);
            StartCoroutine(DelayedRedirect());
        }

        private IEnumerator DelayedRedirect()
        {
            yield return waitForEndOfFrame;
            EventSystem.current.SetSelectedGameObject(RedirectionTarget);
        }
    }
}
