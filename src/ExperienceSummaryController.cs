/*
 * Plays an end-of-experience summary. Each window is opened in list order, and the next one waits
 * until the current one closes. The unlock-recipe window may then be shown and waited for, and
 * finally Ended is set so callers can poll it.
 */
using CS.GUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class ExperienceSummaryController : MonoBehaviour
{
    [SerializeField]
    List<GUIGenericWindow> windowsInAppearingOrder;

    public bool Ended { get; internal set; }

    public void ShowFlow()
    {
        Ended = false;
        StartCoroutine(BeginSummary());
    }

    IEnumerator BeginSummary()
    {
        for (int i = 0; i < windowsInAppearingOrder.Count; i++)
        {
            windowsInAppearingOrder[i].OpenWindow();
            while (windowsInAppearingOrder[i].IsActive)
            {
                yield return null;
            }
        }
        if (TemporalSingleton<UnlockRecipeAtEndDayManager>.Me.ShouldShowWindow())
        {
            StartCoroutine(TemporalSingleton<UnlockRecipeAtEndDayManager>.Me.ShowWindow());
            // Waits while the window is still open or the manager has not reported finished, so
            // both conditions must clear before End runs.
            while (GUIKitchen.Me.unlockRecipeAtEndDay.IsActive || !TemporalSingleton<UnlockRecipeAtEndDayManager>.Me.IsFinished)
            {
                yield return null;
            }
        }
        End();
    }

    public void End()
    {
        Debug.Log("Closing exp summary contorller");
        Ended = true;
    }
}
