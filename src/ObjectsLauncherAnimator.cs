/*
 * Animates a launcher. DOTween sequences move and rotate a lid rigidbody between open and closed
 * setups, and a launching tube turns to one of several preset rotations. A set of transforms can
 * also be shaken. Only one lid sequence is tracked at a time in currentLidSequence. Opening
 * interrupts any running lid move, while closing is refused until no move runs. Vibrations form a
 * small state machine that Update advances each frame. It fades amplitude and frequency in or out
 * over vibrationsFadeSeconds and offsets each transform from its original local position.
 */
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class ObjectsLauncherAnimator : MonoBehaviour
{
    [Header("[ Lid ]")]
    [SerializeField] float lidAnimationSeconds = 0.5f;
    [SerializeField] Rigidbody lidRigidbody = null;
    [SerializeField] Transform lidClosedTransformSetup;
    [SerializeField] Transform lidOpenedTransformSetup;

    [Header("[ Launching tube ]")]
    [SerializeField] List<Transform> launchingTubeSetups = new List<Transform>();
    [SerializeField] float launchingTubeAnimationSeconds = 1.0f;
    [SerializeField] Transform launchingTubeTransform = null;

    [Header("[ Vibrations ]")]
    [SerializeField] List<Transform> transformsToVibrate = new List<Transform>();
    [SerializeField] float vibrationsAmplitude = 1.0f;
    [SerializeField] float vibrationsFrequency = 1.0f;
    [SerializeField] float vibrationsFadeSeconds = 0.1f;

    [Header("Sounds")]
    [SerializeField] string openSound;
    [SerializeField] float openSoundDelay;
    [SerializeField] string closeSound;
    [SerializeField] float closeSoundDelay;

    List<Vector3> transformsToVibrateOriginalPositions = new List<Vector3>();
    List<float> transformsToVibrateTimes = new List<float>();

    /// <summary>
    /// Null whenever no lid move is running; each sequence clears it in its own OnComplete.
    /// </summary>
    Sequence currentLidSequence;
    Action currentInterruptedCallback;
    bool vibrationsActive = false;

    enum VibrationsState
    {
        Inactive,
        Increasing,
        Decreasing,
        Constant,
    }

    // --------------------------------------------------------------------------------

    public void OpenLid(Action finished, Action interrupted = null)
    {
        // Opening while any lid move runs kills it and calls the callback that move left for this:
        // an opening's interrupted, a closing's finished.
        if (currentLidSequence != null) {
            currentInterruptedCallback?.Invoke();
            // Kill without completing skips the killed sequence's OnComplete, which is why the
            // stored callback is invoked by hand just before.
            currentLidSequence?.Kill();
        }

        // If interrupted is null, a later interruption of this opening calls nothing.
        currentInterruptedCallback = interrupted;

        MasterAudio.PlaySound3DAtTransform(openSound, transform, pitch: 1, delaySoundTime: openSoundDelay);
        
        currentLidSequence = DOTween.Sequence();
        // Both tweens are joined at time zero, so the lid moves and turns together over
        // lidAnimationSeconds.
        currentLidSequence.Join(lidRigidbody.DOMove(lidOpenedTransformSetup.position, lidAnimationSeconds));
        currentLidSequence.Join(lidRigidbody.DORotate(lidOpenedTransformSetup.rotation.eulerAngles, lidAnimationSeconds));
        currentLidSequence.OnComplete(() =>
        {
            // Clearing the field is what lets CloseLid run again.
            currentLidSequence = null;
            finished?.Invoke();
        });
    }
    
    public void CloseLid(Action finished)
    {
        // A close requested during any lid move is dropped, and its finished callback is never
        // called.
        if (currentLidSequence != null) {
            return;
        }

        // If OpenLid interrupts this close, the close's finished runs at that moment instead of on
        // completion.
        currentInterruptedCallback = finished;

        MasterAudio.PlaySound3DAtTransform(closeSound, transform, pitch: 1, delaySoundTime: closeSoundDelay);
        
        currentLidSequence = DOTween.Sequence();
        currentLidSequence.Join(lidRigidbody.DOMove(lidClosedTransformSetup.position, lidAnimationSeconds));
        currentLidSequence.Join(lidRigidbody.DORotate(lidClosedTransformSetup.rotation.eulerAngles, lidAnimationSeconds));
        currentLidSequence.OnComplete(() =>
        {
            currentLidSequence = null;
            finished?.Invoke();
        });
    }

    public void SwitchLaunchingTubeDirection(int directionIndex, Action finished)
    {
        // An out-of-range index still calls finished at once, so callers waiting on it go on; with
        // three setups, -1 and 3 both take this path.
        if (directionIndex < 0 || directionIndex >= launchingTubeSetups.Count) {
            finished?.Invoke();
            return;
        }
        launchingTubeTransform.DORotate(launchingTubeSetups[directionIndex].rotation.eulerAngles, launchingTubeAnimationSeconds)
            .OnComplete(() =>
            {
                finished?.Invoke();
            });
    }

    public void SwitchLaunchingTubeDirectionImmediate(int directionIndex)
    {
        if (directionIndex < 0 || directionIndex >= launchingTubeSetups.Count) {
            return;
        }
        // Snaps with no tween, and an out-of-range index is silently ignored.
        launchingTubeTransform.rotation = launchingTubeSetups[directionIndex].rotation;
    }

    /// <summary>
    /// Vibration fade state; currentFadeTime counts seconds since the last state change.
    /// </summary>
    VibrationsState currentVibrationsState = VibrationsState.Inactive;
    float currentFadeTime = 0;
    float targetAmplitude;
    float targetFrequency;
    float currentVibrationsAmplitude = 0;
    float currentVibrationsFrequency = 0;

    public void StartVibrations()
    {
        // Starting during a decrease restarts the ramp from zero amplitude, not from the current
        // value; during Increasing or Constant the call does nothing.
        if (currentVibrationsState == VibrationsState.Inactive || currentVibrationsState == VibrationsState.Decreasing)
        {
            currentVibrationsState = VibrationsState.Increasing;
            currentFadeTime = 0.0f;
        }
    }

    public void StopVibrations()
    {
        // Stopping also ramps down from the full configured values, even if an increase was only
        // partway.
        if (currentVibrationsState == VibrationsState.Increasing || currentVibrationsState == VibrationsState.Constant)
        {
            currentVibrationsState = VibrationsState.Decreasing;
            currentFadeTime = 0.0f;
        }
    }
    
    // --------------------------------------------------------------------------------

    protected virtual void Awake()
    {
        // Original positions and phases are kept in lists parallel to transformsToVibrate by
        // index.
        foreach (var transformToVibrate in transformsToVibrate)
        {
            transformsToVibrateOriginalPositions.Add(transformToVibrate.localPosition);
            transformsToVibrateTimes.Add(0.0f);
        }
    }

    protected virtual void Update()
    {
        // On the frame a decrease finishes, VibrateObjects still runs with zero amplitude, which
        // puts every transform back at its original position before Update starts skipping.
        if (currentVibrationsState == VibrationsState.Inactive)
            return;
        ProcessVibrationsParametersChange();
        VibrateObjects();
    }

    void ProcessVibrationsParametersChange()
    {
        if (currentVibrationsState == VibrationsState.Constant || currentVibrationsState == VibrationsState.Inactive)
            return;

        // With vibrationsFadeSeconds 0.1 and 0.05 seconds elapsed, factor is 0.5 and amplitude is
        // half of vibrationsAmplitude.
        var factor = Mathf.Clamp01(currentFadeTime / vibrationsFadeSeconds);
        if (currentVibrationsState == VibrationsState.Increasing)
        {
            currentVibrationsAmplitude = Mathf.Lerp(0.0f, vibrationsAmplitude, factor);
            currentVibrationsFrequency = Mathf.Lerp(0.0f, vibrationsFrequency, factor);
            if (factor >= 1.0f)
            {
                currentVibrationsState = VibrationsState.Constant;
            }
        }
        else if (currentVibrationsState == VibrationsState.Decreasing)
        {
            currentVibrationsAmplitude = Mathf.Lerp(vibrationsAmplitude, 0.0f, factor);
            currentVibrationsFrequency = Mathf.Lerp(vibrationsFrequency, 0.0f, factor);
            if (factor >= 1.0f)
            {
                currentVibrationsState = VibrationsState.Inactive;
            }
        }

        // Time is added after use, so the first frame of a fade uses factor 0.
        currentFadeTime += Time.deltaTime;
    }

    void VibrateObjects()
    {
        for (int i = 0; i < transformsToVibrate.Count; ++i)
        {
            var transformTime = transformsToVibrateTimes[i];
            var originalPosition = transformsToVibrateOriginalPositions[i];

            var newPosition = originalPosition;
            // The same sine feeds all three axes, so each transform moves back and forth along the
            // (1,1,1) diagonal.
            newPosition += Vector3.right * (Mathf.Sin(transformTime) * currentVibrationsAmplitude);
            newPosition += Vector3.up * (Mathf.Sin(transformTime) * currentVibrationsAmplitude);
            newPosition += Vector3.forward * (Mathf.Sin(transformTime) * currentVibrationsAmplitude);

            transformsToVibrate[i].localPosition = newPosition;
            // The phase advances by frequency times deltaTime, so frequency acts in radians per
            // second; phases are never reset between vibrations.
            transformsToVibrateTimes[i] += Time.deltaTime * currentVibrationsFrequency;
        }
    }
}
