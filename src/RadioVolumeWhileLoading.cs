/*
 * Fades both radio speakers between zero and the configured music volume over about one second of
 * unscaled time. The static Me lets other code call Increase or Decrease, and Start fades in once.
 * Each call starts its own coroutine, so overlapping fades both write the volumes every frame.
 */
using System.Collections;
using CS;
using CS.Settings.INI;
using UnityEngine;

[RequireComponent(typeof(Radio))]
public class RadioVolumeWhileLoading : MonoBehaviour
{
    private AudioSource uAudio;
    private AudioSource Local;

    public static RadioVolumeWhileLoading Me;
    private void Awake()
    {
        Me = this;
    }

    void Start()
    {
        uAudio = GetComponent<Radio>().uAudioSpeaker;
        Local = GetComponent<Radio>().LocalSpeaker;
        Increase();
    }

    public void Decrease()
    {
        StartCoroutine(ChangeVolume(false));
    }

    public void Increase()
    {
        StartCoroutine(ChangeVolume(true));
    }

    /// <summary>
    /// Mathf.Lerp clamps time to 1. With a music volume of 0.8, fading in gives 0.2 after 0.25
    /// seconds. After two end-of-frame waits the target is written exactly. An error is logged if a
    /// fade-in targets zero.
    /// </summary>
    IEnumerator ChangeVolume(bool increase)
    {
        float target;
        float startValue;
        if (increase)
        {
            target = GlobalConfig.GetFloat("audio", "music", 1f);
            startValue = 0f;
        }
        else
        {
            startValue = GlobalConfig.GetFloat("audio", "music", 1f);
            target = 0f;
        }

        float time = 0;

        while (time < 1f)
        {
            time += Time.unscaledDeltaTime;
            uAudio.volume = Mathf.Lerp(startValue, target, time);
            Local.volume = Mathf.Lerp(startValue, target, time);

            yield return null;
        }
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        uAudio.volume = target;
        Local.volume = target;

        if(target == 0 & increase)
        { 
            Debug.LogError("Wrong values");
        }
    }
}
