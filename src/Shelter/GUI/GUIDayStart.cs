/*
 * Shows the day-start banner for the shelter's current day. Show fills in either one combined
 * label or a separate label and number, then restarts a coroutine. The coroutine waits at least
 * 1.5 real-time seconds, then keeps waiting while the saving indicator, the movies, any generic
 * window or any popup is up, and only then plays the show clip. The day number is read live from
 * the shelter time manager on each Show call.
 */
using System.Collections;
using CS.GUI;
using CS.GUI.Popups;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
public class GUIDayStart : MonoBehaviour
{
    [SerializeField]
    private float displayTime = 1f;

    [SerializeField]
    private TMP_Text dayLabelText;

    [SerializeField]
    private GameObject dayLabelGO;

    [SerializeField]
    private TMP_Text dayNumberText;

    [SerializeField]
    private GameObject dayNumberGO;

    [SerializeField]
    private TMP_Text compositeLabelText;

    [SerializeField]
    private GameObject compositeLabelGO;

    [SerializeField]
    private SimpleAnimator animator;

    [SerializeField]
    private AnimationClip showClip;

    /// <summary>
    /// One shared real-time wait of 0.5 s, reused by every yield. Real time keeps the delays
    /// running even when Time.timeScale is zero.
    /// </summary>
    private WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.5f);

    private int CurrentDay => Game.CurrentShelterGameService.ShelterTimeManager.CurrentDay;

    private void Start()
    {
        // Puts the object straight into the pose of the clip's last frame, the same pose a full
        // play of showClip ends in.
        showClip.SampleAnimation(base.gameObject, showClip.length);
    }

    [ContextMenu("Play current day")]
    public void Show()
    {
        string text = Localization.Get("shelter_newDay_popup");
        // If the localized text holds a {0} placeholder, formatting changes it. For example, "Day
        // {0}" with day 3 becomes "Day 3", which differs, so the composite label is used. Text
        // without a placeholder comes back unchanged and takes the two-part layout.
        string formattedText = string.Format(text, CurrentDay);
        bool hasDayPlaceholder = formattedText != text;
        if (hasDayPlaceholder)
        {
            compositeLabelText.text = formattedText;
        }
        else
        {
            dayLabelText.text = text;
            dayNumberText.text = CurrentDay.ToString();
        }
        dayLabelGO.SetActive(!hasDayPlaceholder);
        dayNumberGO.SetActive(!hasDayPlaceholder);
        compositeLabelGO.SetActive(hasDayPlaceholder);
        // Stopping first means a second Show restarts the wait and play sequence rather than
        // running two of them at once.
        StopAllCoroutines();
        StartCoroutine(ShowHideCoroutine(displayTime));
    }

    private IEnumerator ShowHideCoroutine(float time)
    {
        // Three waits give a fixed 1.5 s delay before the busy checks start.
        yield return wait;
        yield return wait;
        yield return wait;
        // Polled every 0.5 s, so the banner never plays over these overlays.
        while (GUISavingInfo.Me.IsVisible || LanleTix.TemporalSingleton<GUIShelter>.Me.Movies.IsActive || GUIGenericWindow.AnyWindowActive || GUIPopup.AnyPopupActive)
        {
            yield return wait;
        }
        animator.Play(showClip);
        // Yields each frame until the clip ends, so a later StopAllCoroutines can cut off the
        // remaining wait.
        while (animator.IsPlaying)
        {
            yield return null;
        }
    }
}
}
