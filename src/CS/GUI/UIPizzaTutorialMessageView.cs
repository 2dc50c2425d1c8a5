/*
 * Animates a tutorial message box. A hidden helper label lays out each new text first, and the
 * visible panel and label then tween to the helper's measured size. The FadeIn* methods tween
 * alpha to 0 and the FadeOut* methods tween it to 1. Presenting runs in order: the label goes
 * transparent, the text and continue-info layout are swapped in, the label resizes, and the label
 * and continue info go opaque. Resize durations come from the change in area divided by
 * messageShowSizeChangeSpeed. A language change re-presents the message instantly, and a
 * controller change refreshes only the text.
 */
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class UIPizzaTutorialMessageView : MonoBehaviour
    {
        [System.Serializable]
        class RectTransformCopyData : LanleTix.SerializablePair<RectTransform, RectTransform>
        { }

        [Header("[ Basic Settings ]")]
        [SerializeField]
        float panelHideSeconds;

        [Header("[ References ]")]
        [SerializeField]
        CanvasGroup messageLabelCanvasGroup;

        [SerializeField]
        CanvasGroup continueInfoCanvasGroup;

        [SerializeField]
        AutoLocalizedTextMeshProUGUI messageLabel;

        [SerializeField]
        RectTransform messageParentRectTransform;

        [SerializeField]
        List<RectTransformCopyData> continueInfoRectTransformCopyDataCollection;

        [SerializeField]
        float switchingMessageFadeSeconds = 0.1f;

        [SerializeField]
        float messageShowSizeChangeSpeed = 0.5f;

        [Header("[ Helper Setup ]")]
        [SerializeField]
        AutoLocalizedTextMeshProUGUI messageHelperLabel;

        [SerializeField]
        RectTransform messageParentHelperRectTransform;

        bool IsVisible { get; set; }
        Tweener MessageParentTweener { get; set; }
        Tweener MessageLabelFadeTweener { get; set; }
        Tweener ContinueInfoFadeTweener { get; set; }
        Tweener LabelSizeDeltaTweener { get; set; }
        LayoutGroup[] ChildrenLayoutGroups { get; set; }
        UIPizzaTutorialMessageData CurrentMessageData { get; set; }

        public void PresentMessage(UIPizzaTutorialMessageData messageData, bool immediate = false)
        {
            CurrentMessageData = messageData;

            // Killing the in-flight tweens lets a new message restart the sequence from the
            // current sizes and alphas. Killed tweens skip their OnComplete callbacks.
            CleanupPresentMessageTweeners();

            SetupHelpers();

            TriggerPresentation(immediate);
        }

        public void Hide(bool immediate = false)
        {
            // The label goes transparent, both labels are emptied, and the label and parent shrink
            // to zero size. The shrink durations scale with their current areas.
            FadeInMessageLabel(() =>
            {
                messageHelperLabel.text = string.Empty;
                messageLabel.text = string.Empty;

                ChangeMessageLabelSizeDelta(Vector2.zero, null);
                ChangeMessageParentSizeDelta(Vector2.zero);
            }, immediate);
        }

        protected virtual void Awake()
        {
            ChildrenLayoutGroups = GetComponentsInChildren<LayoutGroup>();
            // Language events are held from Awake to OnDestroy, while controller events below are
            // held only while enabled, so controller changes during disable are missed.
            Localization.OnLanguageChange += HandleOnLanguageChange;
        }

        void OnEnable()
        {
            Game.Input.OnControllerChanged += OnControllerChanged;
        }

        void OnDisable()
        {
            Game.Input.OnControllerChanged -= OnControllerChanged;
        }

        protected virtual void OnDestroy()
        {
            Localization.OnLanguageChange -= HandleOnLanguageChange;
        }

        void CleanupPresentMessageTweeners()
        {
            LabelSizeDeltaTweener?.Kill();
            MessageLabelFadeTweener?.Kill();
            ContinueInfoFadeTweener?.Kill();
            MessageParentTweener?.Kill();
        }

        void SetupHelpers()
        {
            continueInfoRectTransformCopyDataCollection.ForEach(x =>
            {
                // Continue-info pieces are toggled in the helper layout before measuring, so the
                // helper size includes them.
                x.Key.gameObject.SetActive(CurrentMessageData.ShowContinueInfo);
            });

            messageHelperLabel.text = CurrentMessageData.GetLocalizedMessage();

            // This forces layout and text to rebuild now, so the helper sizeDelta read in
            // TriggerPresentation matches the new text in this frame.
            Canvas.ForceUpdateCanvases();
        }

        void TriggerPresentation(bool immediate)
        {
            // The parent starts resizing at once, alongside the label fade, not after it.
            ChangeMessageParentSizeDelta(messageParentHelperRectTransform.sizeDelta);

            FadeInContinueInfo(null, immediate);

            // The swap happens only once the label is transparent, so the old text never shows at
            // the new size.
            FadeInMessageLabel(() =>
            {
                messageLabel.text = CurrentMessageData.GetLocalizedMessage();

                continueInfoRectTransformCopyDataCollection.ForEach((x) =>
                {
                    // Anchors, position and size are copied from the helper transforms onto the
                    // visible continue-info transforms.
                    x.Value.gameObject.SetActive(x.Key.gameObject.activeSelf);
                    x.Value.anchorMin = x.Key.anchorMin;
                    x.Value.anchorMax = x.Key.anchorMax;
                    x.Value.anchoredPosition = x.Key.anchoredPosition;
                    x.Value.sizeDelta = x.Key.sizeDelta;
                });

                continueInfoRectTransformCopyDataCollection.ForEach(x =>
                {
                    x.Value.gameObject.SetActive(CurrentMessageData.ShowContinueInfo);
                });

                // The label becomes opaque again only after it reaches the helper size, and the
                // continue info is restored with it.
                ChangeMessageLabelSizeDelta(messageHelperLabel.rectTransform.sizeDelta, () =>
                {
                    FadeOutMessageLabel(null, immediate);
                    FadeOutContinueInfo(null, immediate);
                });

            }, immediate);
        }

        void FadeInMessageLabel(TweenCallback finishedCallback, bool immediate)
        {
            TweenCallback onComplete = () =>
            {
                MessageLabelFadeTweener = null;
            };

            onComplete += finishedCallback;

            // immediate only zeroes the duration; completion still goes through OnComplete.
            MessageLabelFadeTweener = messageLabelCanvasGroup.DOFade(0, immediate ? 0 : switchingMessageFadeSeconds).OnComplete(onComplete);
        }

        void FadeOutMessageLabel(TweenCallback finishedCallback, bool immediate)
        {
            TweenCallback onComplete = () =>
            {
                MessageLabelFadeTweener = null;
            };

            onComplete += finishedCallback;

            MessageLabelFadeTweener = messageLabelCanvasGroup.DOFade(1, immediate ? 0 : switchingMessageFadeSeconds).OnComplete(onComplete);
        }

        void FadeInContinueInfo(TweenCallback finishedCallback, bool immediate)
        {
            TweenCallback onComplete = () =>
            {
                ContinueInfoFadeTweener = null;
            };

            onComplete += finishedCallback;

            ContinueInfoFadeTweener = continueInfoCanvasGroup.DOFade(0, immediate ? 0 : switchingMessageFadeSeconds).OnComplete(onComplete);
        }

        void FadeOutContinueInfo(TweenCallback finishedCallback, bool immediate)
        {
            TweenCallback onComplete = () =>
            {
                ContinueInfoFadeTweener = null;
            };

            onComplete += finishedCallback;

            ContinueInfoFadeTweener = continueInfoCanvasGroup.DOFade(1, immediate ? 0 : switchingMessageFadeSeconds).OnComplete(onComplete);
        }

        void ChangeMessageLabelSizeDelta(Vector2 newSizeDelta, TweenCallback finishedCallback)
        {
            var time = CalculateMessageLabelSizeDeltaChangeTime(newSizeDelta);

            TweenCallback onComplete = () =>
            {
                LabelSizeDeltaTweener = null;
            };

            onComplete += finishedCallback;

            LabelSizeDeltaTweener = messageLabel.rectTransform.DOSizeDelta(newSizeDelta, time).OnComplete(onComplete);
        }

        float CalculateMessageLabelSizeDeltaChangeTime(Vector2 newSizeDelta)
        {
            var currentSizeDelta = messageLabel.rectTransform.sizeDelta;

            // The duration depends only on area, so shapes with equal area, such as 100x50 and
            // 50x100, give a zero-length tween.
            return CalculateAreaDifference(currentSizeDelta, newSizeDelta) / messageShowSizeChangeSpeed;
        }

        void ChangeMessageParentSizeDelta(Vector2 newSizeDelta)
        {
            var time = CalculateMessageParentSizeDeltaChangeTime(newSizeDelta);

            MessageParentTweener = messageParentRectTransform.DOSizeDelta(newSizeDelta, time).OnComplete(() =>
            {
                MessageParentTweener = null;
            });
        }

        float CalculateMessageParentSizeDeltaChangeTime(Vector2 newSizeDelta)
        {
            var currentSizeDelta = messageParentRectTransform.sizeDelta;

            return CalculateAreaDifference(currentSizeDelta, newSizeDelta) / messageShowSizeChangeSpeed;
        }

        float CalculateAreaDifference(Vector2 first, Vector2 second)
        {
            // Each axis is taken as a magnitude, so a negative sizeDelta from stretched anchors is
            // not counted as a negative area.
            var firstArea = Mathf.Abs(first.x) * Mathf.Abs(first.y);

            return Mathf.Abs(Mathf.Abs(second.x) * Mathf.Abs(second.y) - firstArea);
        }

        void HandleOnLanguageChange(string language)
        {
            if (CurrentMessageData != null)
            {
                // The message is re-presented instantly so the translated text is measured and
                // laid out again.
                PresentMessage(CurrentMessageData, true);
            }
        }

        void OnControllerChanged(Rewired.ControllerType type)
        {
            if (CurrentMessageData == null)
                return;

            // Only the text is refreshed; sizes are not measured again.
            messageLabel.text = CurrentMessageData.GetLocalizedMessage();
            messageHelperLabel.text = CurrentMessageData.GetLocalizedMessage();
        }
    }
}
