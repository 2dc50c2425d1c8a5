/*
 * Extends the timer marker so that the time text pulses between its starting color and a peak
 * color while the shown timer is ringing. The pulse is optional and is started from ShowOver.
 * Clicking or removing the marker stops the pulse and restores the starting color. The starting
 * color is read in Start, so Start has to run before any blinking or reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

public class EGUIShelterTimerMarker : EGUITimerMarker
{
    [Header("Shelter timer")]
    [SerializeField]
    private bool startBlinkingAfterCountdown;

    [SerializeField]
    private float blinkingOscillationTime;

    [SerializeField]
    private Color desiredColorAtBlinkingPeak;

    private Color baseTextColor;

    private Coroutine blinkingRoutine;

    public override void Start()
    {
        base.Start();

        // Captured after base.Start, so ExitBlinkingRoutine and the end of the blinking loop have
        // a color to return to.
        baseTextColor = time.color;
    }

    public override void ShowOver(KitchenTimer t)
    {
        base.ShowOver(t);

        if (startBlinkingAfterCountdown)
        {
            blinkingRoutine = StartCoroutine(BlinkingCoroutine());
        }
    }

    private IEnumerator BlinkingCoroutine()
    {
        // The coroutine does nothing through the countdown and only begins once the timer starts
        // ringing.
        yield return new WaitUntil(() => shownTimer.IsRinging);

        while (shownTimer.IsRinging)
        {
            float counter = 0;

            while (counter <= blinkingOscillationTime / 2)
            {
                Color goalColor = time.color;

                goalColor = Color.Lerp(goalColor, desiredColorAtBlinkingPeak, counter / blinkingOscillationTime);

                time.color = goalColor;

                yield return null;

                counter += Time.deltaTime;
            }

            counter = 0;

            while (counter <= blinkingOscillationTime)
            {
                Color goalColor = Color.Lerp(desiredColorAtBlinkingPeak, baseTextColor, counter / (blinkingOscillationTime / 2));

                time.color = goalColor;

                yield return null;

                counter += Time.deltaTime;
            }
        }

        // Restores the text once ringing has stopped on its own.
        time.color = baseTextColor;
    }

    public override void Click()
    {
        base.Click();

        ExitBlinkingRoutine();
    }

    public override void Remove()
    {
        ExitBlinkingRoutine();

        base.Remove();
    }

    private void ExitBlinkingRoutine()
    {
        // Stopping is skipped when no blinking routine was ever started.
        if (!blinkingRoutine.IsNull() && !this.IsNull())
        {
            StopCoroutine(blinkingRoutine);
        }

        // The color is reset even when no routine ran, so clicking or removing always leaves the
        // base color.
        time.color = baseTextColor;
    }
}
