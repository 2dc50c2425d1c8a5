/*
 * Plays a timed full-screen reveal. Appear activates the object, moves the background to its
 * hidden position, zeroes three image alphas and runs Show on the shared Game.Coroutines runner.
 * Show waits on unscaled time and starts DOTween moves and fades at fixed offsets. It then invokes
 * the callback, and after TimeToLoadMainMenu real seconds it opens the main menu and unlocks
 * kitchen input.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class BWAnimation : MonoBehaviour
    {
        public Transform bg;
        public Transform bgHidden;
        public Transform bgVisible;
        public Image vignetting1;
        public Image vignetting2;
        public Image text;

        public float TimeToLoadMainMenu = 5f;

        public virtual void Appear(Action onComplete = null)
        {
            gameObject.SetActive(true);
            bg.localPosition = bgHidden.localPosition;
            vignetting1.SetAlpha(0f);
            vignetting2.SetAlpha(0f);
            text.SetAlpha(0f);
            Game.Coroutines.StartCoroutine(Show(onComplete));
        }

        IEnumerator Show(Action onComplete = null)
        {
            float startTime = Time.unscaledTime;
            float currentTime = startTime;
            // Deadlines are offsets from startTime, so frame overshoot does not add up: the
            // background starts at 1s, the first vignette and the text at 1.1s, and the second
            // vignette at about 2.27s.
            float nextTime = startTime + 1f;
            do
            {
                yield return null;
                currentTime = Time.unscaledTime;
            }
            while (currentTime < nextTime);
            bg.DOLocalMove(bgVisible.localPosition, 0.2f, false);
            bg.GetComponent<Image>().DOFade(1f, 0.2f);
            nextTime = startTime + 1.1f;
            do
            {
                yield return null;
                currentTime = Time.unscaledTime;
            }
            while (currentTime < nextTime);
            vignetting1.DOFade(1f, 1.1666667f);
            text.DOFade(1f, 1.0333334f);
            nextTime = startTime + 2.2666667f;
            do
            {
                yield return null;
                currentTime = Time.unscaledTime;
            }
            while (currentTime < nextTime);
            vignetting2.DOFade(1f, 1.7f);

            // Runs right after the last fade starts, while that 1.7s fade is still playing.
            onComplete?.Invoke();

            Game.Coroutines.StartWaitForSecondsRealtime(() =>
            {
                LanleTix.Singleton<GameManager>.Me.OpenMainMenu(null);
                Game.KitchenServices.KitchenInput.IsLocked = false;
            }, TimeToLoadMainMenu);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
