/*
 * Fires the attachment's swing and unscrew animator triggers. The syringe tool reads
 * GetCurrentAnimationLength right after Unscrew to wait before moving the attachment away.
 */
using UnityEngine;

namespace Baking.Cream
{
    public sealed class PastrySyringeAttachementAnimation : MonoBehaviour
    {
        [Header("Pastry Syringe Attachement Animation")]
        [SerializeField] private Animator animator;
        [SerializeField] private string swingAnimationKey = "Swing";
        [SerializeField] private string unscrewAnimationKey = "Unscrew";

        public void Swing()
        {
            animator?.SetTrigger(swingAnimationKey);
        }

        public void Unscrew()
        {
            animator?.SetTrigger(unscrewAnimationKey);
        }

        public float GetCurrentAnimationLength()
            => animator?.GetCurrentAnimatorStateInfo(0).length ?? 0;
    }
}
