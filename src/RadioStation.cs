/*
 * Simulates a broadcast station. Each RadioStation holds a list of clips and advances its own
 * clock every frame, whether or not anyone is listening. In local-stations mode it moves to the
 * next track, wrapping at the end, once the clock passes the clip's length. Track metadata comes
 * from "title|author" strings parsed into TrackInfo, with UNKNOWN for any missing part.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class RadioStation : MonoBehaviour
{
	public int id;
	public string Title;
	public List<TrackInfo> trackInfos = new List<TrackInfo>();

	public List<AudioClip> tracks;
	public List<string> trackInfoStrings;
	public float Frequency = 88.8f;

	Radio radio;

	public int CurrentSongID {
		get; private set;
	}

	[SerializeField]
	AudioClip currentSong;

	public AudioClip CurrentSong {
		get
		{
			return currentSong;
		}
		set
		{
			currentSong = value;
		}
	}

	[SerializeField]
	float timeOnCurrentSong = 0;

	public float TimeOnCurrentSong {
		get
		{
			return timeOnCurrentSong;
		}
		set
		{
			timeOnCurrentSong = value;
		}
	}

	/// <summary>
	/// Selects the first track before anything has subscribed to OnTrackChange. The radio is found
	/// on the same object.
	/// </summary>
	void Awake ()
	{
		PlayTrackNumber(0);
		radio = GetComponent<Radio>();
	}

	/// <summary>
	/// Pads trackInfos with UNKNOWN entries so each track index has one. With 5 tracks and 3
	/// strings, 2 entries are added.
	/// </summary>
	void Start()
	{
		foreach (string s in trackInfoStrings)
			trackInfos.Add(new TrackInfo(s));

		if(trackInfos.Count < tracks.Count)
        {
			for (int i = 0; i < tracks.Count - trackInfoStrings.Count; i++)
				trackInfos.Add(new TrackInfo(""));
		}
	}

	/// <summary>
	/// Time accumulates even with no clip, and when the radio is not in local-stations mode.
	/// </summary>
	void Update()
	{
		timeOnCurrentSong += Time.unscaledDeltaTime;

		if (currentSong == null)
			return;

		if (timeOnCurrentSong > currentSong.length && radio.ActualMode == Radio.Mode.NormalStations)
		{
			PlayNextTrack();
		}
	}

	public event RadioTrackChangeAction OnTrackChange;

	public TrackInfo GetCurrentSongInfo()
	{
		return trackInfos[CurrentSongID];
	}

	/// <summary>
	/// Out-of-range indexes are clamped. An empty track list clears the song and sets the ID to -1.
	/// OnTrackChange is raised on every successful call, including restores after a load.
	/// </summary>
	public void PlayTrackNumber(int index,float time = 0)
	{
		if (tracks.Count == 0)
		{
			CurrentSongID = -1;
			CurrentSong = null;
			return;
		}

		if(index<0)
		{
			index = 0;
		}
		else if(index>=tracks.Count)
		{
			index = tracks.Count - 1;
		}

		CurrentSong = tracks[index];

		CurrentSongID = index;
		TimeOnCurrentSong = time;

		if(OnTrackChange!= null)
			OnTrackChange(this, CurrentSong);
	}

	public void PlayNextTrack()
	{
		if(CurrentSongID == tracks.Count - 1)
		{
			PlayTrackNumber(0);
		}
		else
		{
			PlayTrackNumber(CurrentSongID + 1);
		}
	}
   
}

public class TrackInfo
{ 
	public string Title {
		get; private set;
	}
	public string Author {
		get; private set;
	}

	/// <summary>
	/// "Song | Artist" gives "Song" and "Artist". "Song" alone gives "Song" and UNKNOWN.
	/// </summary>
	public TrackInfo(string s)
	{
		string[] sp = s.Split('|');

		if (sp.Length < 1 || sp[0].Trim() == "")
			this.Title = "UNKNOWN";
		else
			this.Title = sp[0].Trim();

		if (sp.Length < 2 || sp[1].Trim() == "")
			this.Author = "UNKNOWN";
		else
			this.Author = sp[1].Trim();
	}
}
