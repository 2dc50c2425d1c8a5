/*
 * Drives a dispenser's covering mesh and cap animation. Initialize subscribes to the owner
 * dispenser's covering-change event and Deinitialize unsubscribes; the handler hides the mesh when
 * no covering definition is set and otherwise shows it with that covering's material. Opening the
 * cap plays the opening state and starts a coroutine that waits until animator layer 0 reaches the
 * opened state, then calls back. Closing stops that coroutine, so a pending open callback is
 * dropped.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

namespace Baking
{
    public class CakeCoveringDispenserVisuals : MonoBehaviour
    {
        [SerializeField]
        private string openingAnimationName = "Opening";
        [SerializeField]
        private string openedAnimationName = "Opened";
        [SerializeField]
        private string closingAnimationName = "Closing";
        [SerializeField]
        private MeshRenderer coveringMeshRenderer;
        [SerializeField]
        private Animator capAnimator;
        private CakeCoveringDispenser OwnerCakeCoveringDispenser { get; set; }

        public void Initialize(CakeCoveringDispenser cakeCoveringDispenser)
        {
            this.OwnerCakeCoveringDispenser = cakeCoveringDispenser;
            this.OwnerCakeCoveringDispenser.CakeCoveringDefinitionInstanceChanged += HandleOnCakeCoveringDefinitionInstanceChanged;
        }

        public void Deinitialize()
        {
            if (this.OwnerCakeCoveringDispenser != null)
                this.OwnerCakeCoveringDispenser.CakeCoveringDefinitionInstanceChanged -= HandleOnCakeCoveringDefinitionInstanceChanged;
        }

        public void PlayOpenCapAnimation(System.Action finished)
        {
            // Cancels any earlier wait so only the callback from the latest open request can fire.
            StopAllCoroutines();
            // StartCoroutine runs the first state check right away, before Play below, so if the
            // cap is already in the opened state the callback fires at once.
            StartCoroutine(InvokeCallbackOnAnimationPlay(finished, openedAnimationName));
            capAnimator.Play(openingAnimationName);
        }

        public void PlayCloseCapAnimation()
        {
            StopAllCoroutines();
            capAnimator.Play(closingAnimationName);
        }

        private void HandleOnCakeCoveringDefinitionInstanceChanged()
        {
            if (this.OwnerCakeCoveringDispenser.CurrentCoveringDefinition == null)
            {
                this.coveringMeshRenderer.enabled = false;
                return;
            }

            this.coveringMeshRenderer.enabled = true;
            // Assigning sharedMaterial swaps the material asset without creating a per-renderer
            // material instance.
            this.coveringMeshRenderer.sharedMaterial = this.OwnerCakeCoveringDispenser.CurrentCoveringDefinition.CakeCoveringMaterial;
        }

        private IEnumerator InvokeCallbackOnAnimationPlay(System.Action finished, string animationName)
        {
            // Polled once per frame; if the animator never enters the named state, the callback is
            // never invoked.
            while (!capAnimator.GetCurrentAnimatorStateInfo(0).IsName(animationName))
                yield return null;

            finished?.Invoke();
        }
    }
}
