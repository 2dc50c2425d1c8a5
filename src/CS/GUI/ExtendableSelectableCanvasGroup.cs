/*
 * Drives a CanvasGroup's alpha, interactable and blocksRaycasts flags from the selection state,
 * using one of four serialized StateSettings. When OnStateChanged runs, UIUtils.GetStateData picks
 * the settings for CurrentSelectionState from this component's settings properties. The chosen
 * settings are then applied either instantly or with a DOTween fade.
 */
using UnityEngine;
using DG.Tweening;

namespace CS.GUI
{
    [RequireComponent(typeof(IExtendableSelectable))]
    public class ExtendableSelectableCanvasGroup : ExtendableSelectableExtension, IUIStateSettings<ExtendableSelectableCanvasGroup.StateSettings>
    {
        [SerializeField]
        float transitionTime = 0.1f;

        [Header("State Settings")]
        [SerializeField]
        CanvasGroup canvasGroup;

        [SerializeField]
        StateSettings normalSettings;

        [SerializeField]
        StateSettings highlightedSettings;

        [SerializeField]
        StateSettings pressedSettings;

        [SerializeField]
        StateSettings disabledSettings;

        public StateSettings NormalSettings => normalSettings;
        public StateSettings HighlightedSettings => highlightedSettings;
        public StateSettings PressedSettings => pressedSettings;
        public StateSettings DisabledSettings => disabledSettings;

        protected override void OnStateChanged(bool instant)
        {
            var settings = UIUtils.GetStateData(this, CurrentSelectionState);

            DoTransition(settings, instant);
        }

        void DoTransition(StateSettings settings, bool instant)
        {
            // With no CanvasGroup assigned, state changes are ignored.
            if (canvasGroup == null)
                return;

            // Both flags switch at once even on an animated transition, and only alpha fades over
            // transitionTime, which is 0.1 s by default.
            canvasGroup.interactable = settings.interactable;
            canvasGroup.blocksRaycasts = settings.blocksRaycasts;

            if (instant)
            {
                canvasGroup.alpha = settings.alpha;
            }
            else
                canvasGroup.DOFade(settings.alpha, transitionTime);
        }

        /// <summary>
        /// The defaults are fully opaque, interactable and raycast-blocking.
        /// </summary>
        [System.Serializable]
        public class StateSettings
        {
            public float alpha = 1;
            public bool interactable = true;
            public bool blocksRaycasts = true;
        }
    }
}
