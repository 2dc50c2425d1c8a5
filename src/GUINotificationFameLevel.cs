/*
 * Shows a fame-level notification whose star mask fills in fifths of the next level (level 3 gives
 * 0.6), then runs the base appear cycle.
 */
using UnityEngine.UI;
using UnityEngine;
using LanleTix;

public class GUINotificationFameLevel : GUINotificationBase
{
    [SerializeField]
    private Image starsMask;

    public void ShowStars(int[] prevNextLevel, Vector3 atPosition)
    {
        starsMask.fillAmount = prevNextLevel[1] * 0.2f;

        StartCoroutine(Appear(atPosition.x, 0.5f, Constants.Me.NotificationDuration, 0.5f));
    }
}
