/*
 * Switches the game's music between a main-menu source and a pair of radio sources by fading or
 * instantly setting their volumes, with the target level read from the "audio"/"music" setting in
 * GlobalConfig. The first instance to wake keeps itself in a static field; later instances destroy
 * their own GameObject. Public switch methods start ChangeAudioSourceVolume coroutines on this
 * component, so StopAllCoroutines on it cancels every running fade. DecreaseMenuMusic returns a
 * handle the coroutine updates each frame, letting callers wait for the fade to end.
 */
using System.Collections;
using UnityEngine;
using CS.Settings.INI;
using DarkTonic.MasterAudio;

public class MusicManager : MonoBehaviour
{
    public MusicMode ActualMode;
    static MusicManager me;
    /// <summary>
    /// Static, so the instant menu setup in Start happens once per run, not once per scene load.
    /// </summary>
    static bool startMenuWasSet;

    [SerializeField]
    public AudioSource RadiouAudio;
    [SerializeField] 
    public AudioSource RadioLocal;
    [SerializeField] 
    private AudioSource menuMusic;

    public float MainMenuVolume { get { return MenuMusic.volume; } }

    /// <summary>
    /// Falls back to a scene search when the static field is empty but does not store the result,
    /// so each such call searches again.
    /// </summary>
    public static MusicManager Me
    {
        get
        {
            if (me != null)
            {
                return me;
            }
            else
            {
                MusicManager mng = FindObjectOfType<MusicManager>();
                if (mng != null)
                {
                    return mng;
                }
                else
                {
                    Debug.LogError("MusicMenager doeasn't exist");
                    return null; 
                }
            }
        }
    }

    public enum MusicMode
    {
        MainMenu,
        Radio
    }
    /// <summary>
    /// The surviving instance starts fading the menu music in and the radio out at once.
    /// </summary>
    void Awake()
    {
        if (me == null)
        {
            me = this;

            ChangeMusicSource(MusicMode.MainMenu);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// These instant volume sets can be overwritten by the fades started in Awake while those fades
    /// are still running.
    /// </summary>
    private void Start()
    {
        if (!startMenuWasSet)
        {
            SetStartSet();
        }
    }

    public void StartVolume()
    {
        StartCoroutine(StartVolumeProgress());
    }

    /// <summary>
    /// Holds the master level at zero for one second of scaled time after setting the menu volume,
    /// then restores it to full.
    /// </summary>
    private IEnumerator StartVolumeProgress()
    {
        MasterAudio.MasterVolumeLevel = 0f;
        InstantUnmute(MusicMode.MainMenu);
        yield return new WaitForSeconds(1f);
        MasterAudio.MasterVolumeLevel = 1f; 
    }

    private void SetStartSet()
    {
        InstantMute(MusicMode.Radio);
        InstantUnmute(MusicMode.MainMenu);
        startMenuWasSet = true;
    }

    public AudioSource MenuMusic { get { return menuMusic; } }

    public void StartMenuMusic()
    {
        MenuMusic.Play();
    }

    /// <summary>
    /// The two flags are independent: one picks instant or faded raise for the chosen source, the
    /// other instant or faded lowering of the other source.
    /// </summary>
    public void ChangeMusicSource(MusicMode onWhich, bool instantDecreasePreviousMode = false, bool instantIncreaseCurrentMode = false)
    {
        switch (onWhich)
        {
            case MusicMode.MainMenu:
                if (instantIncreaseCurrentMode)
                {
                    InstantUnmute(onWhich);
                }
                else
                {
                    IncreaseMenuMusic();
                }

                if (!instantDecreasePreviousMode)
                {
                    DecreaseRadio();
                }
                else
                {
                    InstantMute(MusicMode.Radio);
                }
                break;
            case MusicMode.Radio:
                if (instantIncreaseCurrentMode)
                {
                    InstantUnmute(onWhich);
                }
                else
                {
                    IncreaseRadio();
                }

                if (!instantDecreasePreviousMode)
                {
                    DecreaseMenuMusic();
                }
                else
                {
                    InstantMute(MusicMode.MainMenu);
                }
                break;
        }
    }

    public void DecreaseRadio()
    {
        // Radio fades apply the same curve to both radio sources together.
        StartCoroutine(ChangeAudioSourceVolume(false, 0, RadiouAudio,RadioLocal));
    }

    /// <summary>
    /// The radio fade-in begins after a one-second delay, while the menu fade-in starts with a zero
    /// delay.
    /// </summary>
    public void IncreaseRadio()
    {
        StartCoroutine(ChangeAudioSourceVolume(true, 1f, RadiouAudio, RadioLocal));
    }

    public void IncreaseMenuMusic()
    {
        StartCoroutine(ChangeAudioSourceVolume(true, 0, MenuMusic));
    }

    /// <summary>
    /// The returned handle reports Progress during the fade and Completed once it ends.
    /// </summary>
    public IAudioOperationHandle DecreaseMenuMusic()
    {
        AudioOperationHandle handle = new AudioOperationHandle();
        StartCoroutine(ChangeAudioSourceVolume(false, 0, MenuMusic, operationHandle: handle));
        return handle;
    }

    public void InstantMute(MusicMode which)
    {
        switch (which)
        {
            case MusicMode.MainMenu:
                MenuMusic.volume = 0;
                break;
            case MusicMode.Radio:
                RadiouAudio.volume = 0;
                RadioLocal.volume = 0;
                break;
            default:
                break;
        }
    }

    public void InstantUnmute(MusicMode which)
    {
        switch (which)
        {
            case MusicMode.MainMenu:
                MenuMusic.volume = GlobalConfig.GetFloat("audio", "music", 1f);
                break;
            case MusicMode.Radio:
                // Asks an existing Radio component to update its own volume before both radio
                // sources are set to the music setting.
                Radio r = FindObjectOfType<Radio>();
                if (r)
                    r.UpdateVolume(true);
                RadiouAudio.volume = GlobalConfig.GetFloat("audio", "music", 1f);
                RadioLocal.volume = RadiouAudio.volume;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Delay is in scaled seconds, but the fade itself advances on unscaled time, so it lasts about
    /// one real second even when the game is paused.
    /// </summary>
    private IEnumerator ChangeAudioSourceVolume(bool increase, float delay, AudioSource one, AudioSource two = null, AudioOperationHandle operationHandle = null)
    {
        yield return new WaitForSeconds(delay);
        float target;
        float startValue;
        if (increase)
        {
            target = GlobalConfig.GetFloat("audio", "music", 1f);
            startValue = 0;
        }
        else
        {
            startValue = GlobalConfig.GetFloat("audio", "music", 1f);
            target = 0;
        }


        float time = 0;
        // Mathf.Lerp clamps its factor at 1; with a music setting of 0.8, a fade-in at time 0.5
        // gives volume 0.4.
        while (time < 1f)
        {
            time += Time.unscaledDeltaTime;
            one.volume = Mathf.Lerp(startValue, target, time);
            if (two != null)
            {
                two.volume = Mathf.Lerp(startValue, target, time);
            }

            if (operationHandle != null)
            {
                // Progress can briefly exceed 1 on the last frame before it is set to exactly 1
                // below.
                operationHandle.Progress = time;
            }

            yield return null;
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // Final values are written after the loop so the end volume is exact whatever the last
        // frame's delta was.
        one.volume = target;
        if (two != null)
        {
            two.volume = target;
        }

        if (operationHandle != null)
        {
            operationHandle.Completed = true;
            operationHandle.Progress = 1;
        }
    }

    /// <summary>
    /// Chooses which sources to set from ActualMode, not from any fade currently running.
    /// </summary>
    public void UpdateVolume(float volume)
    {
        switch (ActualMode)
        {
            case MusicMode.MainMenu:
                MenuMusic.volume = volume;
                break;
            case MusicMode.Radio:
                RadioLocal.volume = volume;
                RadiouAudio.volume = volume;
                break;
            default:
                break;
        }
    }
}
