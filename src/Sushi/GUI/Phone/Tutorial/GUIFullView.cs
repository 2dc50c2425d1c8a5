/*
 * Full-screen tutorial video view that grows out of the tutorial block it was opened from and
 * shrinks back into it when closed. Init must run first to set the view model, which holds the
 * pause and mute state, and to set the back button action. Show loads the subtitles, animates
 * position and scale from the source rect, and stores then clears the current UI selection. Hide
 * restores that selection and either turns the canvas off at once or reverses the animation.
 * Playback time is pushed in through UpdateVideoTime, and each activated subtitle entry moves the
 * subtitle rect to its own vertical position or to the configured default.
 */
using System;
using CS.GUI;
using DG.Tweening;
using Sushi.Tutorial;
using Shelter.GUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Sushi.GUI.Phone.Tutorial
{
    [AddComponentMenu("Sushi Tutorial App Full View")]
    public class GUIFullView : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private Button backButton;
        [SerializeField] private ExtendableButton muteButton;
        [SerializeField] private Button pauseResumeButton;
        [SerializeField] private GUISubtitles subtitles;
        [SerializeField] private RectTransform subtitlesRect;

        [SerializeField] private float openAnimationTime = 0.2f;

        public bool IsOpen { get; private set; }

        private IFullViewModel viewModel;
        /// <summary>
        /// Last block opened from. The TutorialConfiguration overload of Show reuses it as the
        /// animation origin.
        /// </summary>
        private GUITutorialBlock sourceBlock;
        private Action onShown;

        /// <summary>
        /// Start position and scale of the open animation, kept so AnimateClose can shrink back to
        /// the same spot.
        /// </summary>
        private Vector3 startPos;
        private Vector3 startScale;
        /// <summary>
        /// Reused buffer for GetWorldCorners, which fills four corners.
        /// </summary>
        private readonly Vector3[] cornersCache = new Vector3[4];

        private GameObject previousSelectedGameObject;

        private void Awake()
        {
            muteButton.onClick.AddListener(OnMuteButtonClick);
            pauseResumeButton.onClick.AddListener(OnPauseResumeButtonClick);
            subtitles.SubtitleActivated += SubtitlesOnSubtitleActivated;
        }

        public void Init(UnityAction returnAction, IFullViewModel viewModel)
        {
            this.viewModel = viewModel;
            backButton.onClick.AddListener(returnAction);
        }

        public void Show(TutorialConfiguration block, Action onShown)
        {
            subtitles.SetData(block.Subtitles);
            // With no earlier block, the view opens from its own rect. The private Show runs after
            // this, yet the tween's completion still sees the new onShown because the lambda reads
            // the field when it fires.
            AnimateOpenFrom((RectTransform)sourceBlock?.transform ?? (RectTransform)transform);
            Show(onShown);
        }

        public void Show(GUITutorialBlock block, Action onShown)
        {
            sourceBlock = block;

            subtitles.SetData(block.Data.Subtitles);
            AnimateOpenFrom((RectTransform)block.transform);
            Show(onShown);
        }

        private void Show(Action onShown)
        {
            IsOpen = true;
            this.onShown = onShown;
            
            // The selection is saved here so Hide can put it back, and it stays empty while the
            // view is open.
            previousSelectedGameObject = EventSystem.current.currentSelectedGameObject;
            EventSystem.current.SetSelectedGameObject(null);
        }

        public void Hide(bool instant)
        {
            // A closed view still gets its canvas turned off and the saved selection restored.
            if (!IsOpen)
            {
                canvas.enabled = false;
            }
            else
            {
                if (instant)
                {
                    // Killing tweens stops a running open animation from later calling onShown or
                    // moving the hidden view.
                    transform.DOKill();
                    canvas.enabled = false;
                }
                else
                {
                    // The canvas stays enabled until the shrink animation completes.
                    AnimateClose();
                }

                IsOpen = false;
            }
            EventSystem.current.SetSelectedGameObject(previousSelectedGameObject);
        }

        public void UpdateVideoTime(float time)
        {
            subtitles.UpdateTime(time);
        }

        public void HandleJoystickInput()
        {
            // Pause
            string pauseAction = viewModel.IsPaused ? "cookingninja_resume_button" : "pause_header";
            if (Game.Input.UIAccept.GetButtonDown(true, pauseAction))
            {
                OnPauseResumeButtonClick();
            }
            
            // Mute
            if (Game.Input.UIAccept2.GetButtonDown(true, "settings_mute"))
            {
                // Invoking onClick goes through the same OnMuteButtonClick listener as a pointer
                // click.
                muteButton.onClick.Invoke();
            }
        }

        private void AnimateOpenFrom(RectTransform source)
        {
            var target = (RectTransform) transform;
            var targetParent = (RectTransform) target.parent;
            var size = source.rect.size;
            var refSize = targetParent.rect.size;
            // Start scale is the source size as a fraction of the parent size; for example, a
            // 200x100 block in an 800x400 parent gives (0.25, 0.25, 1). The parent rect must have
            // non-zero size.
            startScale = new Vector3(size.x / refSize.x, size.y / refSize.y, 1f);

            source.GetWorldCorners(cornersCache);
            // The centre is the mean of the four world corners, converted into the parent's local
            // space because localPosition is relative to the parent.
            var worldPos = (cornersCache[0] + cornersCache[1] + cornersCache[2] + cornersCache[3]) / 4;
            startPos = targetParent.InverseTransformPoint(worldPos);
            
            // The view jumps to the block's size and place first and then tweens to scale one at
            // local zero, its full-size resting state.
            target.localPosition = startPos;
            target.localScale = startScale;
            
            // Stops a close that may be running, whose completion would otherwise turn the canvas
            // off in the middle of opening.
            transform.DOKill();
            target.DOScale(Vector3.one, openAnimationTime)
                .OnComplete(() =>
                {
                    onShown?.Invoke();
                });
            target.DOLocalMove(Vector3.zero, openAnimationTime);

            // The canvas turns on only after the start transform is set, so the view never appears
            // at full size before the animation.
            canvas.enabled = true;
        }

        private void AnimateClose()
        {
            transform.DOKill();
            // Reverses the open animation using the stored start values, and turns the canvas off
            // only when the shrink completes.
            transform.DOScale(startScale, openAnimationTime)
                .OnComplete(() =>
                {
                    canvas.enabled = false;
                });

            transform.DOLocalMove(startPos, openAnimationTime);
        }

        private void SubtitlesOnSubtitleActivated(ISubtitleEntry entry)
        {
            // Entries of any other type leave the subtitle position unchanged.
            if (entry is TutorialSubtitleEntry tutorialSubtitleEntry)
            {
                if (tutorialSubtitleEntry.HasCustomPosition)
                {
                    SetSubtitlePosition(tutorialSubtitleEntry.CustomPivot, tutorialSubtitleEntry.CustomPosition);
                }
                else
                {
                    SetSubtitlePosition(
                        Game.Configurations.Sushi.Tutorial.DefaultSubtitlePivot,
                        Game.Configurations.Sushi.Tutorial.DefaultSubtitlePosition
                        );
                }
            }
        }

        private void SetSubtitlePosition(float pivot, float position)
        {
            // Only y values change. Pivot y and both anchor ys take the given values, collapsing
            // the vertical anchors to one line, and a zero anchoredPosition puts the rect exactly
            // there. For example, pivot 0 with position 0.1 puts the rect's bottom edge 10% up the
            // parent.
            subtitlesRect.pivot = subtitlesRect.pivot.With(y: pivot);
            subtitlesRect.anchorMin = subtitlesRect.anchorMin.With(y: position);
            subtitlesRect.anchorMax = subtitlesRect.anchorMax.With(y: position);
            subtitlesRect.anchoredPosition = Vector2.zero;
        }


        private void OnMuteButtonClick()
        {
            // Toggles mute on the view model and then shows preset 1 when muted or 0 otherwise.
            viewModel.IsAudioMuted = !viewModel.IsAudioMuted;
            muteButton.SetPreset(viewModel.IsAudioMuted ? 1 : 0, true);
        }
        
        private void OnPauseResumeButtonClick()
        {
            // Only the view model's state is toggled; no button visuals change here.
            viewModel.IsPaused = !viewModel.IsPaused;
        }
    }
}
