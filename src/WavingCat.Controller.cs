/*
 * Makes a hoverable cat figure wave its paw. Pressing the special action while hovered toggles a
 * looping rotation tween on the paw transform; turning it off kills the tween and restores the paw
 * rotation saved in Awake.
 */
using UnityEngine;
using DG.Tweening;

public class WavingCat : DummyMovable
{
    private const string TOGGLE_ACTION_LABEL_LOC_ID = "toggle_waving";

    [Header("Waving Cat")]
    [SerializeField] private Transform pawTransform;
    [SerializeField] private float waveAngle = 90f;
    [SerializeField] private float waveCyclesPerSecond = 1f;
    
    bool isWaving;
    private Tween wavingTween;
    private Quaternion defaultLocalRotation;

    public override void Awake()
    {
        base.Awake();
        // Saved once so every stop can return the paw to its starting pose.
        defaultLocalRotation = pawTransform.localRotation;
    }

    public override void Update()
    {
        base.Update();
        
        // The hover check comes first, so the button is only queried while this cat is hovered.
        if (IsHovered && Game.Input.SpecialAction.GetButtonDown(true, TOGGLE_ACTION_LABEL_LOC_ID))
        {
            ToggleWaving();
        }
    }

    private void ToggleWaving()
    {
        isWaving = !isWaving;
        SetWavingActive(isWaving);
    }

    private void SetWavingActive(bool active)
    {
        if (active)
        {
            Sequence wavingSequence = GetNewWavingSequence();
            wavingTween = wavingSequence.Play();
        }
        else
        {
            wavingTween.Kill();
            pawTransform.localRotation = defaultLocalRotation;
        }
    }

    private Sequence GetNewWavingSequence()
    {
        // Each cycle splits its time 1:2:1; at 1 cycle per second and a 90 degree angle the paw
        // swings to -45 in 0.25 s, to +45 in 0.5 s and back to the saved Z in 0.25 s.
        float secondsPerCycle = 1f / waveCyclesPerSecond;
        Sequence sequence = DOTween.Sequence();

        Vector3 startWavingRotation = new Vector3(0f, 0f, -waveAngle / 2f);
        sequence.Append(pawTransform.DOLocalRotate(startWavingRotation, secondsPerCycle / 4f).SetEase(Ease.InOutQuad));

        Vector3 endWavingRotation = new Vector3(0f, 0f, waveAngle / 2f);
        sequence.Append(pawTransform.DOLocalRotate(endWavingRotation, secondsPerCycle / 2f).SetEase(Ease.InOutQuart));

        Vector3 defaultRotation = new Vector3(0f, 0f, defaultLocalRotation.eulerAngles.z);
        sequence.Append(pawTransform.DOLocalRotate(defaultRotation, secondsPerCycle / 4f).SetEase(Ease.InOutSine));

        // A loop count of -1 repeats the sequence until it is killed.
        sequence.SetLoops(-1);

        return sequence;
    }
}
