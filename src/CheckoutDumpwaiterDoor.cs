/*
 * Animates a two-panel door by sliding the Right and Left objects along local X with DOTween,
 * right panel first. Open runs a coroutine that delays the left panel, while Close moves both at
 * once; each reports completion through OnOpenEnd or OnCloseEnd. LockOnTime starts a countdown in
 * Update, and both calls are ignored until it runs out. Player.Me.UseUnscaledDeltaTime decides
 * whether the countdown, the wait and the tweens follow real time or the scaled game clock.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using LanleTix;

public class CheckoutDumpwaiterDoor : MonoBehaviour
{
    public GameObject Right;
    public GameObject Left;

    public float OpenPosition = 1.2f;
    public float TimeToOpenNextDoor = 0.65f;
    public float TimeToCloseNextDoor = 0.65f;
    public float ClosedPositionLeft = 0.5f;
    public float ClosedPositionRight;

    private bool IsMoving;

    public System.Action OnOpenEnd;
    public System.Action OnCloseEnd;

    private float TimeToUnlock = 0;

    public enum State
    {
        Closed,
        Open,
    }

    public void LockOnTime(float time)
    {
        // Replaces any countdown still running rather than adding to it. LockOnTime(2) ignores
        // Open and Close for the next 2 seconds.
        TimeToUnlock = time;
    }

    void Update()
    {
        if(TimeToUnlock > 0)
        {
            TimeToUnlock -= Player.Me.UseUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
        }
    }

    [ContextMenu("Open")]
    public void Open()
    {
        if (TimeToUnlock > 0)
        {
            return;
        }

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("ElevatorWorkDoor", transform);

        // Stops an earlier Opening still waiting to move its left panel, so only one sequence
        // runs.
        StopAllCoroutines();
        StartCoroutine(Opening());
    }

    private IEnumerator Opening()
    {

        IsMoving = true;
        // SetUpdate(true) makes the tween ignore Time.timeScale, matching the unscaled countdown
        // in Update.
        Right.transform.DOLocalMoveX(OpenPosition, 1f).SetEase(Ease.Linear).SetUpdate(Player.Me.UseUnscaledDeltaTime);

        if (Player.Me.UseUnscaledDeltaTime)
            yield return new WaitForSecondsRealtime(TimeToOpenNextDoor);
        else
            yield return new WaitForSeconds(TimeToOpenNextDoor);

        // OnOpenEnd fires when this 0.5 s tween ends. With the default 0.65 s wait, that is 1.15 s
        // after Open, after the right panel's 1 s slide.
        Left.transform.DOLocalMoveX(OpenPosition, 0.5f).SetEase(Ease.Linear).OnComplete(() =>
        {
            OnOpenEnd?.Invoke();
        }).SetUpdate(Player.Me.UseUnscaledDeltaTime);

        // Cleared as soon as the left tween starts, not when it finishes.
        IsMoving = false;
    }

    [ContextMenu("Close")]
    public void Close()
    {
        if (TimeToUnlock > 0)
        {
            return;
        }

        // Cancels a pending Opening so its delayed left-panel move cannot start after closing
        // begins.
        StopAllCoroutines();
        IsMoving = true;

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("ElevatorWorkDoor", transform);

        Left.transform.DOLocalMoveX(ClosedPositionLeft, 0.5f).SetEase(Ease.Linear).SetUpdate(Player.Me.UseUnscaledDeltaTime);

        // Completion is tied to the right panel's 1 s tween, which outlasts the left panel's 0.5
        // s.
        Right.transform.DOLocalMoveX(ClosedPositionRight, 1f).SetEase(Ease.Linear).OnComplete(()=>
        {
            OnCloseEnd?.Invoke();
            IsMoving = false;
        }).SetUpdate(Player.Me.UseUnscaledDeltaTime);
    }
}
