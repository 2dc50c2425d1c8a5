/*
 * Animates one award slot of the end screen. Hide clears the slot and its medals.
 * AnimateBackground fades the backdrop in two stages. Animate shows either the achieved or the
 * not-achieved image with a blur and highlight flash. Three frames later it plays the medal for
 * the given place. GameEndAnimation calls these in that order and supplies the shared frame
 * length.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
[System.Serializable]
public class GameEndAward : MonoBehaviour
{
    /// <summary>
    /// Matched against the keys of the events prize dictionary read by GameEndAnimation.
    /// </summary>
    public int ID;
    public Image background;
    public Image notAchieved;
    public Image notAchievedBlur;
    public Image achieved;
    public Image achievedBlur;
    public Image highlight;
    public List<GameEndMedal> medals;
    /// <summary>
    /// This is a coroutine and does nothing unless started with StartCoroutine. Place is 1-based:
    /// place 2 plays medals[1]. Place 0, or a place above the medal count, plays no medal.
    /// </summary>
    public IEnumerator Animate(bool hasAward, int place = 0)
    {
        Show(hasAward);

        if (hasAward)
        {
            // Alpha is zeroed before each fade so it always starts from transparent.
            achieved.SetAlpha(0);
            achievedBlur.SetAlpha(0);

            achieved.DOFade(1, 5 * GameEndAnimation.frameLength);
            achievedBlur.DOFade(1, 5 * GameEndAnimation.frameLength)
                        .OnComplete(() => achievedBlur.DOFade(0, 6 * GameEndAnimation.frameLength));
        }
        else
        {
            notAchieved.SetAlpha(0);
            notAchievedBlur.SetAlpha(0);

            notAchieved.DOFade(1, 5 * GameEndAnimation.frameLength);
            notAchievedBlur.DOFade(1, 5 * GameEndAnimation.frameLength)
                        .OnComplete(() => notAchievedBlur.DOFade(0, 6 * GameEndAnimation.frameLength));
        }

        // The highlight flashes whether or not the award was won.
        highlight.SetAlpha(0);
        highlight.DOFade(1, 5 * GameEndAnimation.frameLength)
                 .OnComplete(() => highlight.DOFade(0, 6 * GameEndAnimation.frameLength));

        float realTime = Time.unscaledTime;
        float endTime = realTime + 3 * GameEndAnimation.frameLength;
        do
        {
            yield return null;
            realTime = Time.unscaledTime;
        } while (realTime < endTime);

        // The medal starts three frames (0.1 s) after the award image, measured in unscaled time.
        if (place > 0 && place <= medals.Count)
        {
            medals[place - 1].Animate();
        }
    }

    public void AnimateBackground()
    {
        background.gameObject.SetActive(true);
        background.SetAlpha(0);
        // Fades to 0.2 over 14 frames, then up to full opacity over 8.
        background.DOFade(0.2f, 14 * GameEndAnimation.frameLength)
                  .OnComplete(() => background.DOFade(1f, 8 * GameEndAnimation.frameLength));
    }

    public void Show(bool hasAward)
    {
        notAchieved.gameObject.SetActive(!hasAward);
        notAchievedBlur.gameObject.SetActive(!hasAward);
        achieved.gameObject.SetActive(hasAward);
        achievedBlur.gameObject.SetActive(hasAward);
        highlight.gameObject.SetActive(true);
    }

    public void Hide()
    {
        notAchieved.gameObject.SetActive(false);
        notAchievedBlur.gameObject.SetActive(false);
        achieved.gameObject.SetActive(false);
        achievedBlur.gameObject.SetActive(false);
        highlight.gameObject.SetActive(false);
        background.gameObject.SetActive(false);

        medals.ForEach(x => x.Hide());
    }
}
}
