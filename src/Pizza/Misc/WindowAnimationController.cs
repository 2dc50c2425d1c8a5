/*
 * Animates a window with two doors. The open trigger fires when an opening leaves exactly one door
 * open, and the close trigger fires only once both doors have finished closing. Both doors must be
 * assigned for anything to subscribe. With either one missing, no handlers are hooked.
 */
using UnityEngine;

namespace Pizza.Misc
{
    public class WindowAnimationController : MonoBehaviour
    {
        [SerializeField]
        private Door doorWithHandle;

        [SerializeField]
        private Door doorWithHandleHolder;

        [SerializeField]
        private string openAnimationKey = "Open";

        [SerializeField]
        private string closeAnimationKey = "Close";

        [SerializeField]
        private Animator animator;

        private void Start()
        {
            if (doorWithHandle != null && doorWithHandleHolder != null)
            {
                this.doorWithHandle.OnDoorOpen += OnDoorOpen;
                this.doorWithHandle.OnDoorCloseRotateEnd += OnDoorCloseRotateEnd;
                this.doorWithHandleHolder.OnDoorOpen += OnDoorOpen;
                this.doorWithHandleHolder.OnDoorCloseRotateEnd += OnDoorCloseRotateEnd;
            }
        }

        private void OnDoorOpen()
        {
            // XOR: the first door opening triggers the open animation. When the second door opens
            // while the first is already open, both are true, so no second trigger fires.
            if (doorWithHandle.IsDoorOpened ^ doorWithHandleHolder.IsDoorOpened)
            {
                this.animator.SetTrigger(openAnimationKey);
            }
        }

        private void OnDoorCloseRotateEnd()
        {
            // Either door finishing its close checks both doors, so the animation plays only when
            // the last one closes.
            if (!doorWithHandle.IsDoorOpened && !doorWithHandleHolder.IsDoorOpened)
            {
                this.animator.SetTrigger(closeAnimationKey);
            }
        }

        private void OnDestroy()
        {
            if (doorWithHandle != null && doorWithHandleHolder != null)
            {
                this.doorWithHandle.OnDoorOpen -= OnDoorOpen;
                this.doorWithHandle.OnDoorCloseRotateEnd -= OnDoorCloseRotateEnd;
                this.doorWithHandleHolder.OnDoorOpen -= OnDoorOpen;
                this.doorWithHandleHolder.OnDoorCloseRotateEnd -= OnDoorCloseRotateEnd;
            }
        }
    }
}
