/*
 * Timer marker that floats 0.4 units above a kitchen timer and shows its remaining time and a
 * progress wheel. Its visuals are hidden while the timer is in the player's hand. Clicking stops
 * the timer's ringing after the base menu toggle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EGUITimerMarker : EGUIMarker
{
    [SerializeField]
    protected TMP_Text time;

    [SerializeField]
    private Image progressWheel;

    [SerializeField]
    private GameObject visualsParent;

    protected KitchenTimer shownTimer;

    public virtual void ShowOver(KitchenTimer t)
    {
        ShowOver(t.transform, new Vector3(0f, 0.4f, 0f));
        shownTimer = t;
        if (Game.KitchenServices.KitchenInput.IsInPlayerHand(shownTimer) && visualsParent.activeSelf)
        {
            visualsParent.SetActive(value: false);
        }
    }

    protected override void Update()
    {
        base.Update();
        if (LanleTix.Extensions.IsNull(visualsParent))
        {
            return;
        }
        if ((bool)shownTimer)
        {
            // Here being held is read from the owner spawn point, while ShowOver checks kitchen
            // input; either check hides the visuals.
            if (shownTimer.OwnerSpawnPoint != null && shownTimer.OwnerSpawnPoint is PlayerHandSpawnPoint)
            {
                if (visualsParent.activeSelf)
                {
                    visualsParent.SetActive(value: false);
                    return;
                }
            }
            else
            {
                if (!visualsParent.activeSelf)
                {
                    visualsParent.SetActive(value: true);
                }
                time.text = EGUIMarker.SecondsToTimeString(shownTimer.RemainingTime);
                // Example: 30 s left of 120 s counted gives a fill of 0.75.
                progressWheel.fillAmount = 1f - shownTimer.RemainingTime / shownTimer.CountedTime;
            }
        }
    }

    public override void Click()
    {
        base.Click();
        shownTimer.EndRinging();
    }
}
