/*
 * Spawns message toasts from the shelter toast configuration and runs each through fade in, hold
 * and fade out before destroying it. Each toast has its own fade coroutine. When its fade out
 * begins, a second coroutine lifts it out of the layout and shrinks a placeholder in its old slot
 * so the other toasts close the gap smoothly. Cells are looked up by type in the list cached at
 * Start, so toasts can only be shown after Start has run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Configuration;
using DG.Tweening;
using Shelter.Mutants;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using MainMessageToasts = Configuration.ShelterMainMessageToastsConfigurationNode;

namespace Shelter.GUI
{
    public class GUIMainMessageToastsController : TemporalSingleton<GUIMainMessageToastsController>
    {
        [SerializeField] private GUIMainMessageToast toast;
        [SerializeField] private float toastsMovementDuration;

        private IReadOnlyList<MainMessageToasts.ToastDataCell> toastDataCells;

        private void Start()
        {
            toastDataCells = Game.Configurations.Shelter.ToastsConfiguration.ToastDataCells;
        }

        public void DisplayToast(MainMessageToasts.ToastTypes desiredType)
        {
            var toastDataCell = toastDataCells.FirstOrDefault(x => x.ToastType == desiredType);

            var createdToast = CreateToast(desiredType);
            createdToast.SetData(toastDataCell);
        }

        public void DisplayMutantsPopulationToast(MainMessageToasts.ToastTypes desiredType, MutantType targetMutant)
        {
            var toastDataCell = toastDataCells.FirstOrDefault(x => x.ToastType == desiredType);

            var createdToast = CreateToast(desiredType);
            createdToast.SetData(toastDataCell, targetMutant);
        }

        private GUIMainMessageToast CreateToast(MainMessageToasts.ToastTypes desiredType)
        {
            var toastDataCell = toastDataCells.FirstOrDefault(x => x.ToastType == desiredType);

            var createdToast = Instantiate(toast, transform);
            StartCoroutine(HandlePanelVisibility(toastDataCell.FadeData, createdToast));
            return createdToast;
        }

        /// <summary>
        /// Stops every fade and movement coroutine so none steps after the singleton is gone.
        /// </summary>
        protected override void OnSingletonDestroy()
        {
            StopAllCoroutines();
            base.OnSingletonDestroy();
        }

        private IEnumerator HandlePanelVisibility(MainMessageToasts.ToastDataCell.FadeDataCell fadeData, GUIMainMessageToast toast)
        {
            toast.CanvasGroup.alpha = 0;
            //Fade In
            for (float i = 0; i <= fadeData.FadeinDuration; i += Time.deltaTime)
            {
                var currTime = i / fadeData.FadeinDuration;
                // Each frame moves alpha the fraction i/duration of the way from its current value
                // to 1, easing in. The loop can end just short of 1, hence the explicit set below.
                toast.CanvasGroup.alpha = Mathf.Lerp(toast.CanvasGroup.alpha, 1, currTime);

                yield return null;
            }

            toast.CanvasGroup.alpha = 1;

            yield return new WaitForSeconds(fadeData.FullVisibilityDuration);
            // Started, not awaited, so sliding and fading out happen together.
            StartCoroutine(HandleToastMovement(toast));

            //Fade Out
            for (float i = 0; i <= fadeData.FadeoutDuration; i += Time.deltaTime)
            {
                var currTime = i / fadeData.FadeoutDuration;
                toast.CanvasGroup.alpha = Mathf.Lerp(toast.CanvasGroup.alpha, 0, currTime);

                yield return null;
            }
            Destroy(toast.gameObject);
        }

        private IEnumerator HandleToastMovement(GUIMainMessageToast toast)
        {
            // Re-anchoring to the centre changes what localPosition means, so it is read first and
            // written back after the change to keep the toast in place.
            var targetPosition = (Vector2)toast.RectTransform.localPosition;

            toast.LayoutElement.ignoreLayout = true;
            toast.RectTransform.anchorMin = new Vector2(.5f, .5f);
            toast.RectTransform.anchorMax = new Vector2(.5f, .5f);
            toast.RectTransform.pivot = new Vector2(.5f, .5f);
            toast.RectTransform.localPosition = targetPosition;

            // The placeholder takes the toast's height and goes first among the children, so
            // nothing jumps when the toast leaves the layout.
            var placeholderObject = toast.Placeholder;
            placeholderObject.transform.SetParent(transform);
            placeholderObject.transform.SetSiblingIndex(0);
            placeholderObject.preferredHeight = toast.RectTransform.sizeDelta.y;

            for (float i = 0; i <= toastsMovementDuration; i += Time.deltaTime)
            {
                var currTime = i / toastsMovementDuration;
                // The height eases toward 0 like the fade; transitionHeight is the amount removed
                // this frame, which the toast is moved by.
                var nextHeight = Mathf.Lerp(placeholderObject.preferredHeight, 0, currTime);
                var transitionHeight = placeholderObject.preferredHeight - nextHeight;

                // The fade coroutine may already have destroyed the toast.
                if (!toast.IsNull())
                {
                    toast.ToastPositionDelta(transitionHeight);
                }
                placeholderObject.preferredHeight = nextHeight;

                yield return null;
            }

            Destroy(placeholderObject.gameObject);
        }
    }
}
