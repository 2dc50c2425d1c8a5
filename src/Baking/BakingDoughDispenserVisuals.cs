/*
 * Drives the dispenser's Animator and its dough fill mesh. Cover animations are played without
 * waiting. Attach, detach and produce start a coroutine that polls every Animator layer until the
 * named finished state is active, then runs the callback. IsAnimatingAttachment prevents attach
 * and detach from overlapping: a request made while one is running gets its callback at once with
 * no animation. Each frame, Update scales the dough mesh to the owner's fill ratio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    public class BakingDoughDispenserVisuals : MonoBehaviour
    {
        [SerializeField] private Animator targetAnimator;
        [SerializeField] private string openCoverAnimationName;
        [SerializeField] private string closeCoverAnimationName;

        /// <summary>
        /// These state names have to match the Animator's states, or the waiting coroutine never
        /// sees them.
        /// </summary>
        [SerializeField] private string detachAttachmentAnimationName = "Detaching";
        [SerializeField] private string attachmentDetachedAnimationName = "Detached";
        [SerializeField] private string attachAttachmentAnimationName = "Attaching";
        [SerializeField] private string attachmentAttachedAnimationName = "Attached";
        [SerializeField] private string cakeProduceAnimationName;
        [SerializeField] private string cakeProduceFinishedAnimationName;

        [SerializeField] private MeshRenderer doughMeshRenderer;

        public bool IsAnimatingAttachment { get; private set; }

        private BakingDoughDispenser OwnerDispenser { get; set; }

        public void SetOwner(BakingDoughDispenser bakingDoughDispenser)
        {
            OwnerDispenser = bakingDoughDispenser;
        }

        /// <summary>
        /// Plays the detach state and waits for the detached state before clearing the busy flag
        /// and calling back.
        /// </summary>
        public void PlayRemoveAttachment(Action finishedCallback)
        {
            if (IsAnimatingAttachment)
            {
                finishedCallback?.Invoke();
                return;
            }

            IsAnimatingAttachment = true;
            targetAnimator.Play(detachAttachmentAnimationName);

            StartCoroutine(InvokeCallbackOnAnimationPlay(() =>
            {
                IsAnimatingAttachment = false;
                finishedCallback?.Invoke();
            },
            attachmentDetachedAnimationName));
        }

        public void PlaySetupAttachment(Action finishedCallback)
        {
            if (IsAnimatingAttachment)
            {
                finishedCallback?.Invoke();
                return;
            }

            IsAnimatingAttachment = true;
            targetAnimator.Play(attachAttachmentAnimationName);

            StartCoroutine(InvokeCallbackOnAnimationPlay(() =>
            {
                IsAnimatingAttachment = false;
                finishedCallback?.Invoke();
            },
            attachmentAttachedAnimationName));
        }

        public void PlayOpenCover()
        {
            targetAnimator.Play(openCoverAnimationName);
        }

        public void PlayCloseCover()
        {
            targetAnimator.Play(closeCoverAnimationName);
        }

        /// <summary>
        /// Has no busy guard, so overlapping produce calls each start their own wait.
        /// </summary>
        public void PlayProduceCake(Action finishedCallback)
        {
            targetAnimator.Play(cakeProduceAnimationName);
            StartCoroutine(InvokeCallbackOnAnimationPlay(finishedCallback, cakeProduceFinishedAnimationName));
        }

        protected virtual void Update()
        {
            if (OwnerDispenser != null && doughMeshRenderer != null)
            {
                // Scales only Y, by the fill ratio; a dispenser filled to 0.25 shows the mesh at a
                // quarter of its height.
                doughMeshRenderer.transform.localScale = new Vector3(1, OwnerDispenser.DoughFillPercentage, 1);
            }
        }

        /// <summary>
        /// Waits until the end of the frame so the Play call can take effect before states are
        /// checked, then checks all layers once per frame. If the named state is never entered, the
        /// callback never runs.
        /// </summary>
        private IEnumerator InvokeCallbackOnAnimationPlay(Action finished, string animationName)
        {
            yield return new WaitForEndOfFrame();

            bool isInTargetAnimation = false;

            while (!isInTargetAnimation)
            {
                for (int i = 0; i < targetAnimator.layerCount; i++)
                {
                    if (targetAnimator.GetCurrentAnimatorStateInfo(i).IsName(animationName))
                    {
                        isInTargetAnimation = true;
                        break;
                    }
                }

                yield return null;
            }

            finished?.Invoke();
        }
    }
}
