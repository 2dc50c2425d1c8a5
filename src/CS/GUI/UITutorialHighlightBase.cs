/*
 * A base for tutorial highlights. Each instance listens to the highlight controller's appear and
 * disappear events; on either, it switches its highlight object off and asks the subclass to
 * re-check whether it should be on. Subclasses decide in TryHighlight and call
 * SetHighlightObjectState, and each switch-on is broadcast through a static event.
 */
using System;
using UnityEngine;
using LanleTix;

namespace CS.GUI
{
    public abstract class UITutorialHighlightBase : MonoBehaviour
    {
        /// <summary>
        /// Raised on every switch-on, including repeated ones for a highlight that is already
        /// shown.
        /// </summary>
        public static event Action<UITutorialHighlightBase> ElementHighlighted;

        [SerializeField]
        private GameObject highlightActiveObject;

        protected virtual void Start()
        {
            // Only a controller that exists at Start is listened to; the first check runs either
            // way.
            if (TemporalSingleton<UITutorialHighlightController>.Me != null)
            {
                TemporalSingleton<UITutorialHighlightController>.Me.HighlightAppeared += HandleOnHighlightAppeared;
                TemporalSingleton<UITutorialHighlightController>.Me.HighlightDisappeared += HandleOnHighlightDisappeared;
            }

            TryHighlight();
        }

        protected virtual void OnDestroy()
        {
            if (TemporalSingleton<UITutorialHighlightController>.Me != null)
            {
                TemporalSingleton<UITutorialHighlightController>.Me.HighlightAppeared -= HandleOnHighlightAppeared;
                TemporalSingleton<UITutorialHighlightController>.Me.HighlightDisappeared -= HandleOnHighlightDisappeared;
            }
        }

        protected void SetHighlightObjectState(bool highlightActive)
        {
            if (highlightActiveObject != null)
            {
                highlightActiveObject.SetActive(highlightActive);
            }

            if (highlightActive)
            {
                ElementHighlighted?.Invoke(this);
            }
        }

        private void HandleOnHighlightAppeared(UITutorialHighlightData data)
        {
            // Resetting first lets subclasses that only ever switch the highlight on still clear a
            // stale one.
            SetHighlightObjectState(false);
            TryHighlight();
        }

        private void HandleOnHighlightDisappeared(UITutorialHighlightData data)
        {
            SetHighlightObjectState(false);
            TryHighlight();
        }

        protected abstract void TryHighlight();
    }
}
