/*
 * Cycles the menu camera through animator layers 1 to 4, cross-fading to the next layer shortly
 * before the current layer's clip ends. Update measures the time left in the current clip and,
 * once it drops below transitionTime, starts the LayerCrossfade coroutine, which ramps the two
 * layer weights over transitionTime seconds. The duringTransition flag keeps Update from starting
 * another crossfade until the coroutine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuCamera : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    private float transitionTime = 0.7f;
    private int animIndex = 1;
    private int statesCount = 4;//for loop and stylistic
    public string[] states;
    private bool duringTransition = false;

    // Update is called once per frame
    private void Update()
    {
        var stateInfo = animator.GetCurrentAnimatorStateInfo(animIndex);
        var clip = animator.GetCurrentAnimatorClipInfo(animIndex);
        if (!duringTransition)
        {
            // Seconds left in the current loop: clip length 4 and normalizedTime 2.85 give 4 ×
            // 0.15 = 0.6, which is under 0.7 and starts a crossfade.
            float upTime = clip[0].clip.length * (1f - stateInfo.normalizedTime % 1f);
            Debug.Log(clip[0].clip.name + " -> " + upTime);
            if (upTime < transitionTime)
            {
                int previousLayer = animIndex;
                animIndex++;
                // After layer 4 the index wraps back to layer 1; layer 0 is never stepped into.
                if (animIndex > statesCount)
                {
                    animIndex = 1;
                }
                duringTransition = true;
                StartCoroutine(LayerCrossfade(previousLayer, animIndex));
            }
        }
    }

    private IEnumerator LayerCrossfade(int previousLayer, int newLayer)
    {
        Debug.Log("START");
        float timePassed = 0;

        var stateInfo = animator.GetCurrentAnimatorClipInfo(newLayer);

        // Restarts the new layer's current clip from its beginning so it plays in full after the
        // fade.
        animator.Play(stateInfo[0].clip.name, newLayer, 0f);

        while (timePassed < transitionTime)
        {
            timePassed += Time.deltaTime;
            float value = timePassed / transitionTime;
            value = Mathf.Clamp(value, 0f, 1f);
            value = QuarticEasingInOut(value, 0, 1, 1);

            animator.SetLayerWeight(previousLayer, 1 - value);
            animator.SetLayerWeight(newLayer, value);
            Debug.Log("TRANSITION " + value);
            yield return null;
        }
        duringTransition = false;
    }

    private float QuarticEasingInOut(float time, float startValue, float endValue, float duration)
    {
        float changeInValue = endValue - startValue;

        // With duration 1 the time is doubled: input 0.25 gives 0.5³/2 = 0.0625 and input 0.75
        // gives (−0.5³+2)/2 = 0.9375, so the curve is symmetric around 0.5.
        if ((time /= duration / 2) < 1)
        {
            return changeInValue / 2 * time * time * time + startValue;
        }

        return changeInValue / 2 * ((time -= 2) * time * time + 2) + startValue;
    }
}
