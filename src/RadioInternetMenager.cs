/*
 * Plays the internet streams listed in the game's radio settings through the radio's uAudio
 * streamer and steps through them by index. Setup waits until the end of the first frame. At that
 * point it fetches the radio, subscribes Stop to the radio's turn-off and mode-change events, and
 * sets the streamer's buffering. Any exception while starting a stream, such as an index outside
 * an empty list, is caught and shown as a "without streams" message.
 */
using System;
using System.Collections;
using System.Linq;
using CS.GUI;
using CS.Settings;
using UnityEngine;
using uAudio;
using uAudio.uAudio_backend;

public class RadioInternetMenager : MonoBehaviour
{
    int ActualStream {
        get; set;
    }

    Radio Radio
    {
        get; set;
    }

    public void Play(PlayBackState v)
    {
        
    }

    /// <summary>
    /// Stops the player and the streamer if they are not stopped, so the streamer is idle when the
    /// stream at ActualStream is loaded and played. The now-playing panel then shows that stream's
    /// name.
    /// </summary>
    public void Play()
    {
        try
        {
            if (Radio.uAudio.PlaybackState != PlayBackState.Stopped)
            {
                Radio.uAudio.Stop();
            }
            if (Radio.uAudioStream.PlaybackState != PlayBackState.Stopped)
            {
                Radio.uAudioStream.Stop();
            }


            if (Radio.uAudioStream.PlaybackState != PlayBackState.Playing)
            {
                    Radio.uAudioStream.SetFile(Game.Settings.Radio.StreamsPaths[ActualStream]);
                    Radio.uAudioStream.Play();
            }
            
                
            GUIKitchen.Me.nowPlaying.Show(Localization.Get("internet_radio"),Game.Settings.Radio.StreamsNames[ActualStream], null);
           
        }
        catch
        {
            GUIKitchen.Me.nowPlaying.Show(Localization.Get("internet_radio"), Localization.Get("internet_radio_without_streams"), null);
        }
    }

    /// <summary>
    /// Wraps past the end. With 3 streams, index 2 becomes 3 and then 0.
    /// </summary>
    public void NextStation()
    {
        Stop();
        ActualStream++;

        if(ActualStream>= Game.Settings.Radio.StreamsPaths.Count)
        {
            ActualStream = 0;
        }
        Play();
    }

    /// <summary>
    /// Wraps below zero to the last stream. With an empty list the index becomes -1, and Play's
    /// catch shows the message.
    /// </summary>
    public void PrevStation()
    {
        Stop();
        ActualStream--;

        if(ActualStream<0)
        {
            ActualStream = Game.Settings.Radio.StreamsPaths.Count - 1;
        }
        Play();
    }
    
    public void Stop()
    {
        if(Radio.uAudioStream != null)
            Radio.uAudioStream.Stop();
    }

    /// <summary>
    /// The Radio property stays null until this coroutine resumes at the end of the frame.
    /// </summary>
    protected virtual void Awake ()
    {
        StartCoroutine(DelayToSetInternetRadio());
    }

    protected virtual void OnDestroy ()
    {
        Stop();
    }

    protected virtual void OnApplicationQuit ()
    {
        Stop();
    }

    IEnumerator DelayToSetInternetRadio()
    {
        yield return new WaitForEndOfFrame();

        Radio = GetComponent<Radio>();
        Radio.OnTurnOff += Stop;
        ActualStream = 0;
        Radio.OnModeChange += Stop;
        Radio.uAudioStream.maxBufferTime = 30;
        Radio.uAudioStream.ForceBuffering = true;
        // The streamer's playback-state callback goes to the Play overload that takes a state, and
        // that overload has an empty body.
        Radio.uAudioStream.sendPlaybackState += Play;
    }
}
