/*
 * Shows or hides a shockwave progress bar, and flashes a mode-change text by fading its canvas
 * group in and then out.
 */
using DG.Tweening;
using UnityEngine;
using LanleTix;

namespace CS.GUI
{
    public class UIChaosTool : MonoBehaviour
    {
        public GUIRangeProgressBar ShockwaveProgressBar
        {
            get { return shockwaveProgressBar; }
        }

        [SerializeField]
        private GUIRangeProgressBar shockwaveProgressBar;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI text;

        [SerializeField]
        private CanvasGroup canvasGroup;

        public void ShowShockwaveProgressBar()
        {
            if (ShockwaveProgressBar != null)
            {
                ShockwaveProgressBar.gameObject.SetActive(true);
            }
        }

        public void HideShockwaveProgressBar()
        {
            if (ShockwaveProgressBar != null)
            {
                ShockwaveProgressBar.gameObject.SetActive(false);
            }
        }

        public void ShowModeChangeText(string modeId)
        {
            // Assigns a key built from the mode id; for example, "fast" gives "chaos_mode_fast".
            text.text = "chaos_mode_" + modeId;
            // Killing the running tweens first restarts the flash when modes change quickly: a
            // one-second fade in, then a one-second fade out.
            canvasGroup.DOKill();
            canvasGroup.DOFade(1, 1f).OnComplete(() => canvasGroup.DOFade(0, 1f));
        }
    }
}
