/*
 * Restarts the Animator's current layer-0 state at a chosen frame, or at a random frame up to it,
 * and sets the playback speed. A clip must already be playing on layer 0 when Start runs.
 */
using UnityEngine;

public class AnimationStartFrameSetter : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private int startFrame = 0;

    [SerializeField]
    private float animationTimeScale = 1f;

    [Tooltip("If true animation will start on a frame between 0 and startFrame value.")]
    [SerializeField]
    private bool isRandom = false;

    private void Reset()
    {
        // Unity calls Reset when the component is added or reset in the Inspector, which fills in
        // the Animator on the same object.
        animator = GetComponent<Animator>();
    }

    private void Start()
    {
        var currentState = animator.GetCurrentAnimatorStateInfo(0);
        var currentClip = animator.GetCurrentAnimatorClipInfo(0)[0].clip;

        // The frame count comes from rate times length, e.g. 30 fps × 2 s = 60 frames. A
        // startFrame of 90 is then clamped to 60, and Play receives 60/60 = 1.
        var currentClipFrameCount = Mathf.RoundToInt(currentClip.frameRate * currentClip.length);

        var frameToStartFrom = Mathf.Min(startFrame, currentClipFrameCount);
        // The integer Random.Range excludes its maximum, so the +1 lets the clamped frame itself
        // be picked.
        frameToStartFrom = isRandom ? Random.Range(0, frameToStartFrom + 1) : frameToStartFrom;

        animator.speed = animationTimeScale;
        animator.Play(currentState.shortNameHash, 0, frameToStartFrom / (float)currentClipFrameCount);
    }
}
