/*
 * Animates one medal inside an award. Awake hides it. Animate makes it visible, fades in the medal
 * image and flashes the glow and highlight on and off. Show and Hide switch the medal object
 * together with its three images.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
[System.Serializable]
public class GameEndMedal : MonoBehaviour
{
    public Image normal;
    public Image glow;
    public Image highlight;

    private void Awake()
    {
        Hide();
    }

    public void Animate()
    {
        // Alphas are zeroed before Show so every fade starts from transparent.
        normal.SetAlpha(0);
        glow.SetAlpha(0);
        highlight.SetAlpha(0);

        Show();

        normal.DOFade(1, 6 * GameEndAnimation.frameLength);

        // Glow and highlight rise over 6 frames and fall over 5, while the normal image stays
        // visible.
        glow.DOFade(1, 6 * GameEndAnimation.frameLength)
            .OnComplete(() => glow.DOFade(0, 5 * GameEndAnimation.frameLength));

        highlight.DOFade(1, 6 * GameEndAnimation.frameLength)
            .OnComplete(() => highlight.DOFade(0, 5 * GameEndAnimation.frameLength));
    }

    public void Show()
    {
        gameObject.SetActive(true);
        normal.gameObject.SetActive(true);
        glow.gameObject.SetActive(true);
        highlight.gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        normal.gameObject.SetActive(false);
        glow.gameObject.SetActive(false);
        highlight.gameObject.SetActive(false);
    }
}
}
