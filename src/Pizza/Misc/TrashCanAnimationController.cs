/*
 * Plays the trash can's open animation each time the trash spawn point registers a movable. It
 * skips the trigger if any animator layer is mid-transition or already in the open state, so
 * repeated registrations don't restart it. The handler is subscribed in Start and removed in
 * OnDestroy.
 */
using UnityEngine;

namespace Pizza.Misc
{
    public class TrashCanAnimationController : MonoBehaviour
    {
        [SerializeField]
        private TrashSpawnPoint trashSpawnPoint;

        [SerializeField]
        private string openAnimationKey = "Open";

        [SerializeField]
        private Animator animator;

        private void Start()
        {
            trashSpawnPoint.OnRegisterMovable += TrashSpawnPointOnRegisterMovable;
        }

        private void TrashSpawnPointOnRegisterMovable()
        {
            // Any single busy layer cancels the trigger.
            for (var i = 0; i < animator.layerCount; i++)
            {
                if (animator.IsInTransition(i) || animator.GetCurrentAnimatorStateInfo(i).IsName(openAnimationKey))
                {
                    return;
                }
            }

            // The same key serves as both the state name checked above and the trigger parameter.
            animator?.SetTrigger(openAnimationKey);
        }

        private void OnDestroy()
        {
            trashSpawnPoint.OnRegisterMovable -= TrashSpawnPointOnRegisterMovable;
        }
    }
}
