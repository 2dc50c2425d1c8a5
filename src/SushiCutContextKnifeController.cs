/*
 * Drives a knife held by a two-level holder during cutting. The outer holder transform is tweened
 * between world-space cut positions, and the inner one is tilted about its local Z by an angle
 * looked up per rotation mode. The knife is parented under an attach point and tweened to its
 * local origin. Init must run first, since it stores the knife that Deinit later unparents and
 * resets the mode to None and both flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sushi;
using UnityEngine;

public class SushiCutContextKnifeController : MonoBehaviour
{
    public event Action<SushiKnifeRotationMode> RotationModeChanged;

    public bool IsMovingToPosition { get; private set; }
    public bool IsRotationSet { get; set; }
    public SushiCutContextKnifeAnimator KnifeAnimator => knifeAnimator;
    public SushiKnifeRotationMode CurrentRotationMode { get; private set; }

    [SerializeField]
    private List<KnifeRotationModeAngle> rotationModeAngles;
    [SerializeField]
    private Transform knifeHolderOrientationTransform;
    [SerializeField]
    private Transform knifeHolderRotationModeTransform;
    [SerializeField]
    private Transform knifeAttachTransform;
    [SerializeField]
    private GameObject correctCutPossibleIndicator;
    [SerializeField]
    private GameObject incorrectCutPossibleIndicator;
    [SerializeField]
    private SushiCutContextKnifeAnimator knifeAnimator;

    /// <summary>
    /// Set by Init and cleared by Deinit; every method that reaches the knife assumes Init has run.
    /// </summary>
    private IMovable attachedKnife;

    [Serializable]
    private class KnifeRotationModeAngle : LanleTix.SerializablePair<SushiKnifeRotationMode, float> { }

    public void Init(IMovable knife, Quaternion orientation, Vector3 firstCutPosition, float duration)
    {
        attachedKnife = knife;
        IsRotationSet = false;
        IsMovingToPosition = false;
        CurrentRotationMode = SushiKnifeRotationMode.None;

        knifeHolderOrientationTransform.position = firstCutPosition;
        knifeHolderOrientationTransform.rotation = orientation;
        knifeHolderRotationModeTransform.localRotation = Quaternion.Euler(0, 0, GetRotationAngleForMode(CurrentRotationMode));

        attachedKnife.gameObject.transform.SetParent(knifeAttachTransform);
        attachedKnife.gameObject.transform.DOLocalMove(Vector3.zero, duration);
        attachedKnife.gameObject.transform.DOLocalRotate(Vector3.zero, duration);
    }

    public void Deinit()
    {
        // Kills the move and rotate tweens started in Init before unparenting, so they cannot keep
        // driving the knife afterwards.
        attachedKnife.gameObject.transform.DOKill();
        attachedKnife.gameObject.transform.SetParent(null);
        correctCutPossibleIndicator.SetActive(false);
        incorrectCutPossibleIndicator.SetActive(false);

        // Killing these tweens without completing them drops pending OnComplete callbacks, so a
        // MoveToPosition finished callback does not fire after Deinit.
        knifeHolderOrientationTransform.DOKill();
        knifeHolderRotationModeTransform.DOKill();

        IsMovingToPosition = false;
        IsRotationSet = false;
        attachedKnife = null;
    }

    public void SwitchKnifeRotation(SushiKnifeRotationMode newRotationMode, float duration, Action finished)
    {
        CurrentRotationMode = newRotationMode;
        RotationModeChanged?.Invoke(newRotationMode);
        knifeHolderRotationModeTransform.DOLocalRotate(new Vector3(0, 0, GetRotationAngleForMode(CurrentRotationMode)),
            duration)
            .OnComplete(() => { finished?.Invoke(); });
    }

    public void SetCorrectCutPossibleActive(bool active)
    {
        correctCutPossibleIndicator.SetActive(active);
    }

    public void SetIncorrectCutPossibleActive(bool active)
    {
        incorrectCutPossibleIndicator.SetActive(active);
    }

    public void MoveToPosition(Vector3 position, float duration, Action finished)
    {
        // Only one move may run at a time; the flag is cleared in OnComplete before finished runs,
        // so finished itself may start the next move.
        if (IsMovingToPosition)
        {
            throw new InvalidOperationException();
        }

        IsMovingToPosition = true;
        knifeHolderOrientationTransform.DOMove(position, duration)
            .OnComplete(() =>
            {
                IsMovingToPosition = false;
                finished?.Invoke();
            });
    }

    private float GetRotationAngleForMode(SushiKnifeRotationMode mode)
    {
        // First throws if the mode has no entry in the serialized list; with duplicate entries the
        // earliest one wins.
        return rotationModeAngles.First(x => x.Key == mode).Value;
    }
}
