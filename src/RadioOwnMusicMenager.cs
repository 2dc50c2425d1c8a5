/*
 * Plays the player's own music files through the radio's uAudio player. Start scans the configured
 * music folder for files whose extension is in the allowed list, clamps the saved song index and
 * rescans whenever the folder setting changes. The selected index is kept in the game's radio
 * settings and shared with the on-screen mp3 list. While Working is set, Update counts unscaled
 * time and moves to the next file one second before the song length the player reports. Update
 * also shows the mp3 list only when this radio is hovered, on, in own-music mode and has files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CS;
using CS.GUI;
using CS.Settings.INI;
using UnityEngine;
using uAudio;

[RequireComponent(typeof(uAudioPlayer))]
public class RadioOwnMusicMenager : MonoBehaviour
{
	List<string> musicPaths = new List<string>();
	RadioMP3Player mp3List;

	public bool Working { get; private set; }

	public float CurrentSongSecondsTime { get; private set; }
	public Radio TargetRadio { get; private set; }

	List<string> MusicPaths
	{
		get
		{
			return musicPaths;
		}
	}

	/// <summary>
	/// With no files it only shows a message. Otherwise it loads the file at the saved index, plays
	/// it from zero, resets the clock, silences the local speaker and refreshes the list text.
	/// Passing true skips moving the list selection.
	/// </summary>
	public void Play(bool activateMovingInMP3player = false)
	{
		if (MusicPaths.Count == 0)
		{
			GUIKitchen.Me.nowPlaying.Show(Localization.Get("mp3_player"), Localization.Get("mp3_radio_without_music"), null);
			return;
		}

        // uAudio
		TargetRadio.uAudio.Stop();
		TargetRadio.uAudio.LoadFile(MusicPaths[Game.Settings.Radio.OwnMusicLastSelectedSongIndex]);
		TargetRadio.uAudio.Play(TimeSpan.FromSeconds(0));
		CurrentSongSecondsTime = 0f;

		Working = true;
        
		TargetRadio.LocalSpeaker.Stop();
		mp3List.LoadText(MusicPaths.ToArray());

		if(!activateMovingInMP3player)
			mp3List.SetSong(Game.Settings.Radio.OwnMusicLastSelectedSongIndex);

		GUIKitchen.Me.nowPlaying.Hide();

	}

	/// <summary>
	/// Also hides the mp3 list and clears Working, which stops the auto-advance in TryPlayNextSong.
	/// </summary>
	public void Stop()
	{
		TargetRadio.uAudio.Stop();
        mp3List.gameObject.SetActive(false);
		Working = false;
	}

	/// <summary>
	/// Ignored while the list is animating, when there are no files, or when the ownMusicPath
	/// config entry is empty. With 5 files, index 4 becomes 0.
	/// </summary>
	public void NextSong()
	{
		if (mp3List.IsMoving  || MusicPaths.Count<1)
			return;

		if(GlobalConfig.Get("other", "ownMusicPath", string.Empty) == string.Empty)
			return;

		Game.Settings.Radio.OwnMusicLastSelectedSongIndex = (Game.Settings.Radio.OwnMusicLastSelectedSongIndex+1) % MusicPaths.Count;

		CurrentSongSecondsTime = 0f;
		Play();
	}

	/// <summary>
	/// Index 0 becomes -1, which wraps to the last file.
	/// </summary>
	public void PrevSong()
	{
        if (mp3List.IsMoving)
			return;

        Game.Settings.Radio.OwnMusicLastSelectedSongIndex -= 1;

		if (Game.Settings.Radio.OwnMusicLastSelectedSongIndex <= -1)
            Game.Settings.Radio.OwnMusicLastSelectedSongIndex = MusicPaths.Count - 1;

		CurrentSongSecondsTime = 0f;
		Play();
	}

	/// <summary>
	/// Makes sure the default music folder exists before Start scans for files.
	/// </summary>
	protected virtual void Awake()
	{
		TryCreateMusicDefaultPath();
	}

	protected virtual void Start()
	{
		mp3List = GUIKitchen.Me.mp3List;
		CurrentSongSecondsTime = 0f;

		SetupUsingRadio();
		CollectAllMusicPaths();

		Game.Settings.Radio.OwnMusicLastSelectedSongIndex = Mathf.Clamp(Game.Settings.Radio.OwnMusicLastSelectedSongIndex, 0, MusicPaths.Count - 1);

		Game.Settings.Radio.OwnMusicDirectoryPathChanged += HandleOnOwnMusicDirectoryPathChanged;
	}

	protected virtual void Update()
	{
		TryPlayNextSong();
		HandleInput();
	}

	protected virtual void OnDestroy()
	{
		Game.Settings.Radio.OwnMusicDirectoryPathChanged -= HandleOnOwnMusicDirectoryPathChanged;
	}

	void TryCreateMusicDefaultPath()
	{
		if (Directory.Exists(Game.Settings.Radio.MusicDefaultDirectoryPath) == false)
		{
			Directory.CreateDirectory(Game.Settings.Radio.MusicDefaultDirectoryPath);
		}
	}

	void SetupUsingRadio()
	{
		TargetRadio = GetComponent<Radio>();
        TargetRadio.OnModeChange += Stop;
		TargetRadio.OnTurnOff += Stop;
	}

	void CollectAllMusicPaths()
	{
		MusicPaths.Clear();

		if (Directory.Exists(Game.Settings.Radio.CurrentMusicDirectoryPath) == false)
			return;

		foreach (var path in Directory.GetFiles(Game.Settings.Radio.CurrentMusicDirectoryPath))
		{
			if (IsFilePointingToAllowedMusicFile(path))
			{
				MusicPaths.Add(path);
			}
		}
	}

	/// <summary>
	/// The dot is stripped before the lookup, so "song.mp3" is checked as "mp3".
	/// </summary>
	bool IsFilePointingToAllowedMusicFile(string @file)
	{
		var musicFileExtension = Path.GetExtension(@file).Replace(".", "");
		return Game.Settings.Radio.AllowedMusicFileExtensions.Contains(musicFileExtension);
	}

	/// <summary>
	/// Uses unscaled time, so the clock keeps running when the game's time scale changes. With a
	/// length of 200 it advances at 199 seconds. If NextSong returns early, the clock stays past
	/// the threshold and the check repeats every frame.
	/// </summary>
	void TryPlayNextSong()
	{
		if (Working == false)
		{
			return;
		}
		CurrentSongSecondsTime += Time.unscaledDeltaTime;
		if (CurrentSongSecondsTime >= TargetRadio.uAudio.SongLength - 1)
		{
			NextSong();
		}
	}

	/// <summary>
	/// With nothing hovered it returns early, and the list keeps its current visibility.
	/// </summary>
	void HandleInput()
	{
		if (Game.KitchenServices.KitchenInput.CurrentHovered == null)
			return;

		mp3List?.gameObject.SetActive(Game.KitchenServices.KitchenInput.CurrentHovered.gameObject == gameObject &&
		                              TargetRadio.ActualMode == Radio.Mode.OwnMusic &&
		                              MusicPaths.Count > 0 && 
		                              TargetRadio.TurnedOn);
	}

	/// <summary>
	/// Rescans the new folder and restarts from the first file.
	/// </summary>
	void HandleOnOwnMusicDirectoryPathChanged()
	{
		CollectAllMusicPaths();
		Game.Settings.Radio.OwnMusicLastSelectedSongIndex = 0;
	}
}
