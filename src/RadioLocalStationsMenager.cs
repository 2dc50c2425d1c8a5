/*
 * Manages the radio's built-in stations, which are RadioStation components on the same object that
 * each keep their own track clock running. Play copies the current station's clip and elapsed time
 * to the speaker, so switching lands part-way through a song the way a live broadcast would. It
 * also points the dial at the station's frequency. A track change on the current station restarts
 * playback while the radio is on. The now-playing panel shows the station, title and author.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CS;
using CS.Settings.INI;
using DarkTonic.MasterAudio;
using CS.GUI;

public class RadioLocalStationsMenager : MonoBehaviour
{
	Radio radio;
	public List<RadioStation> stations;
    public RadioStation currentStation;

    public int CurrentStationID { get; set; }

    /// <summary>
    /// Subscribes to turn-off, then appends every RadioStation component on this object to the
    /// serialized stations list.
    /// </summary>
    void Awake ()
	{
		radio = GetComponent<Radio>();

		if (radio != null)
		{
			radio.OnTurnOff += HandleRadioTurnOff;
		}

		RadioStation[] allStations = GetComponents<RadioStation>();

		foreach (RadioStation rs in allStations)
		{
			stations.Add(rs);
		}
	}

	/// <summary>
	/// Stops all MasterAudio sounds on this transform, and only when a background sound name is
	/// set. It does not stop LocalSpeaker.
	/// </summary>
	void HandleRadioTurnOff ()
	{
		if (radio && !string.IsNullOrEmpty(radio.RadioBackgroundSound))
		{
			MasterAudio.StopAllSoundsOfTransform(transform);
		}
	}

	void OnDestroy ()
	{
		if (radio != null)
		{
			radio.OnTurnOff -= HandleRadioTurnOff;
		}
	}

	/// <summary>
	/// The first station becomes current, matching the default index of 0. Every station's track
	/// change is routed to trackChangeHandler.
	/// </summary>
	void Start ()
	{
		currentStation = stations[0];

		foreach (RadioStation rs in stations)
		{
			rs.OnTrackChange += trackChangeHandler;
		}
	}

	/// <summary>
	/// Track changes on stations that are not current, or while the radio is off, are ignored.
	/// </summary>
	void trackChangeHandler (RadioStation rs, AudioClip au)
	{
		if(radio.TurnedOn && currentStation == rs)
		{
			radio.LocalSpeaker.Stop();
			MasterAudio.StopAllSoundsOfTransform(transform);
			Play();

		}
	}

	void SendInfoToGUI()
	{
		TrackInfo t = currentStation.GetCurrentSongInfo();

		GUIKitchen.Me.nowPlaying.Show(currentStation.Title, t.Title, t.Author);
	}


    /// <summary>
    /// Wraps from the last station to 0. PrevStation wraps from 0 to the last.
    /// </summary>
    public void NextStation()
    {
        if (CurrentStationID == stations.Count - 1)
        {
            PlayLocalStationNumber(0);
        }
        else
        {
            PlayLocalStationNumber(CurrentStationID+1);
        }
    }

    public void PrevStation()
    {
        if (CurrentStationID == 0)
        {
            PlayLocalStationNumber(stations.Count-1);
        }
        else
        {
            PlayLocalStationNumber(CurrentStationID - 1);
        }
    }

    /// <summary>
    /// Out-of-range indexes are clamped, not wrapped. For example, 7 with 3 stations gives 2. An
    /// empty list clears the current station and sets the index to -1.
    /// </summary>
    public void PlayLocalStationNumber(int index)
    {

        if (stations.Count == 0)
        {
            CurrentStationID = -1;
            currentStation = null;
            return;
        }

        if (index < 0)
        {
            index = 0;
        }
        else if (index >= stations.Count)
        {
            index = stations.Count - 1;
        }

        currentStation = stations[index];
        CurrentStationID = index;
        radio.LocalSpeaker.Stop();
        Play();
    }

    public void SyncWithStation()
    {
        radio.LocalSpeaker.clip = currentStation.CurrentSong;
        radio.LocalSpeaker.time = currentStation.TimeOnCurrentSong;
        radio.targetFrequency = currentStation.Frequency;
    }

    /// <summary>
    /// Syncs before playing so the speaker starts at the station's elapsed time rather than at
    /// zero.
    /// </summary>
    public void Play()
    {
        SyncWithStation();
        radio.LocalSpeaker.Play();
        if(!string.IsNullOrEmpty(radio.RadioBackgroundSound))
            MasterAudio.PlaySound3DAtTransform(radio.RadioBackgroundSound, transform);
        SendInfoToGUI();
    }

    public void Stop()
    {
        HandleRadioTurnOff();
    }
}
