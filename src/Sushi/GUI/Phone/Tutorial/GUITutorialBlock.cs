/*
 * A tile for one tutorial in a category grid. It shows a thumbnail and title when unlocked, or a
 * locked look otherwise, and reports clicks and hover to the listener in its data. While hovered,
 * it waits for OnVideoStarted from outside, then fades the video image in over the thumbnail after
 * a short delay; leaving hover hides the video at once. Handlers return early when the data is
 * invalid, as with the default struct before SetData, and locked blocks ignore clicks and hover.
 * At most one visibility tween runs, held in currentTween.
 */
using CS.GUI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Tutorial
{
    [AddComponentMenu("Sushi Tutorial App Tutorial Block")]
    public class GUITutorialBlock : PoolableObject
    {
        public TutorialBlockData Data { get; private set; }

        [SerializeField] private ExtendableButton button;
        [SerializeField] private AutoLocalizedTextMeshProUGUI text;
        [SerializeField] private GameObject unlockedObj;
        [SerializeField] private GameObject lockedObj;

        [SerializeField] private Image thumbnailImage;
        [SerializeField] private RawImage videoImage;
        [SerializeField] float videoFadeTime = 0.5f;
        [SerializeField] float showVideoDelay = 0.1f;

        private Tween currentTween;
        private bool isHovered;
        private bool isVideoPlaying;
        
        /// <summary>
        /// Only records the flag; Data and the hover flags stay as they are until the next SetData.
        /// </summary>
        public override void SetAlive(bool alive)
        {
            IsAlive = alive;
        }

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }

        public void UpdateUnlockStatus()
        {
            if (!Data.IsValid)
            {
                return;
            }

            // Whether unlockedObj is active stands for the unlock state on screen, so the UI is
            // rebuilt only when the real state differs.
            if (Data.IsUnlocked != unlockedObj.activeSelf)
            {
                UpdateUI();
            }
        }

        private void Awake()
        {
            button.SelectionStateChanged += ButtonOnSelectionStateChanged;
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            if (!Data.IsValid)
            {
                return;
            }

            // Clicks on a locked block are ignored.
            if (Data.IsUnlocked)
            {
                Data.Listener.OnTutorialBlockClicked(this);
            }
        }

        private void ButtonOnSelectionStateChanged(bool instant)
        {
            if (!Data.IsValid || !Data.IsUnlocked)
            {
                return;
            }
            
            var selectionState = button.CurrentSelectionState;
            // Both Highlighted and Pressed count as hover.
            if (selectionState == SelectionState.Highlighted || selectionState == SelectionState.Pressed)
            {
                // The isHovered guard keeps changes between Highlighted and Pressed from notifying
                // the listener again.
                if (!isHovered)
                {
                    isHovered = true;
                    Data.Listener.OnBlockHoverStart(this);
                    UpdateVideoVisibility();
                }
            }
            else
            {
                if (isHovered)
                {
                    isHovered = false;
                    // Resetting isVideoPlaying makes the next hover wait for a fresh
                    // OnVideoStarted before showing video.
                    isVideoPlaying = false;
                    Data.Listener.OnBlockHoverEnd(this);
                    UpdateVideoVisibility();
                }
            }
        }

        public void SetData(TutorialBlockData dataElement)
        {
            Data = dataElement;
            UpdateUI();
        }

        private void UpdateUI()
        {
            if (Data.IsUnlocked)
            {
                // Title and thumbnail are set only in the unlocked branch; the locked branch
                // leaves them as they were.
                text.text = Data.LocId;
                unlockedObj.SetActive(true);
                lockedObj.SetActive(false);
                
                // Hides the video so a reused pooled block starts on its thumbnail.
                SetVideoVisibleInstant(false);
                thumbnailImage.sprite = Data.Thumbnail;

                // Preset 0 is the unlocked look and 1 the locked one.
                button.SetPreset(0, true);
            }
            else
            {
                unlockedObj.SetActive(false);
                lockedObj.SetActive(true);
                
                button.SetPreset(1, true);
            }
        }

        public void OnVideoStarted()
        {
            // A start reported after hover has ended is ignored.
            if (isHovered)
            {
                isVideoPlaying = true;
                UpdateVideoVisibility();
            }
        }

        private void SetVideoVisibleInstant(bool value)
        {
            // Kills a tween still in flight so its OnComplete cannot change visibility later.
            if (currentTween != null && currentTween.IsPlaying())
            {
                currentTween.Kill();
            }
            
            if (value)
            {
                thumbnailImage.enabled = false;
                videoImage.SetAlpha(1f);
                videoImage.enabled = true;
            }
            else
            {
                thumbnailImage.enabled = true;
                videoImage.enabled = false;
                // Alpha returns to zero so the next animated show fades in from transparent.
                videoImage.SetAlpha(0f);
            }
        }

        private void UpdateVideoVisibility()
        {
            if (isHovered && isVideoPlaying)
            {
                // Skips blocks whose video is already enabled, so repeated calls do not restart
                // the fade.
                if (!videoImage.enabled)
                {
                    SetVideoVisibleAnimated(true);
                }
            }
            else
            {
                SetVideoVisibleInstant(false);
            }
        }

        private void SetVideoVisibleAnimated(bool value)
        {
            if (currentTween != null && currentTween.IsPlaying())
            {
                currentTween.Kill();
            }
            
            if (value)
            {
                videoImage.enabled = true;
                
                // The video image turns on at once but stays at its current alpha until
                // showVideoDelay passes, then fades to 1. The thumbnail stays underneath until the
                // fade ends; with the defaults, 0.1 plus 0.5, that is 0.6 s.
                var sequence = DOTween.Sequence();
                sequence.AppendInterval(showVideoDelay);
                sequence.Append(videoImage.DOFade(1f, videoFadeTime));
                sequence.OnComplete(() => { thumbnailImage.enabled = false; });
                currentTween = sequence;
            }
            else
            {
                // Hiding shows the thumbnail first, then fades the video out and disables it when
                // the fade ends.
                thumbnailImage.enabled = true;
                currentTween = videoImage.DOFade(0f, videoFadeTime).OnComplete(() =>
                {
                    videoImage.enabled = false;
                });
            }
        }
    }
}
