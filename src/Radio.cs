/*
 * Drives an in-world radio with three playback modes, each handled by a sibling manager component
 * that must sit on the same object. A left click turns the radio on or cycles the mode, a right
 * click turns it off, and scrolling skips tracks in own-music mode. While the radio is on, Update
 * eases the tuning dial toward the frequency that the local stations manager sets. Turning on
 * waits until the end of the frame before starting the active manager. Turning off and changing
 * mode raise events that the managers subscribe to, so each stops its own audio. The save pack
 * stores power, mode and each local station's track position, and restores them after load by
 * turning the radio back on.
 */
using CS.Settings.INI;
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RadioInternetMenager))]
[RequireComponent(typeof(RadioOwnMusicMenager))]
[RequireComponent(typeof(RadioLocalStationsMenager))]
public class Radio : Clickable, ISaveable {
	/// <summary>
	/// NextMode cycles NormalStations to OwnMusic, then to InternetStations, then back to
	/// NormalStations.
	/// </summary>
	public enum Mode{
		InternetStations,
		OwnMusic,
		NormalStations
	}

	public bool TurnedOn { get; private set; }

	public string RadioBackgroundSound {
		get {
			return radioBackgroundSound;
		}
	}

	public bool SaveInDefaultSave {
		get {
			return true;
		}
	}

	public int SavePriority {
		get {
			return 310;
		}
	}

	private bool hovered;

	[SerializeField] 
	private string radioBackgroundSound;

	public uAudio.uAudioPlayer uAudio;
	public uAudio.uAudioStreamer uAudioStream;

	public AudioSource LocalSpeaker;
	public AudioSource uAudioSpeaker;


	/// <summary>
	/// The getter reads only LocalSpeaker. The setter writes both speakers so they keep the same
	/// level.
	/// </summary>
	public float Volume
	{
		get
		{
			return LocalSpeaker.volume;
		}
		set
		{
			LocalSpeaker.volume = value;
			uAudioSpeaker.volume = value;
		}
	}

	public Transform pointer;
	public Transform tunerSellector;

	[SerializeField]
	private Vector3 turnerSellectorAxis = Vector3.up;

	private Quaternion pointerStartRotation;
	private Quaternion tunerSellectorStartRotation;

	/// <summary>
	/// Dial rotation at the low (88) and high (108) ends of the band. SetFrequency interpolates
	/// linearly between the two.
	/// </summary>
	private float angle88 = 100;
	private float angle108 = -65;
	
	public float MinFrequency = 88;
	public float MaxFrequency = 108;

	public float FrequencyRange;

	/// <summary>
	/// RadioLocalStationsMenager.SyncWithStation writes this target, and InterpolateFrequency moves
	/// currentFrequency toward it.
	/// </summary>
	public float targetFrequency = 100;
	float currentFrequency = 100;

	[SerializeField] 
	Light lighting;

	public Mode ActualMode;

	public event RadioModeChangeAction OnModeChange;
	public event RadioOnTuringOff OnTurnOff;

	private RadioOwnMusicMenager OwnMusic;
	private RadioInternetMenager InternetMusic;
	private RadioLocalStationsMenager LocalStations;

	private float musicVolume = 1;

	/// <summary>
	/// Registers with the kitchen object container and the save manager. OnDestroy undoes both.
	/// </summary>
	public override void Awake() {
		Game.KitchenServices?.ObjectContainer?.RegisterObject<Radio>(this);
		Game.SaveLoadManager.RegisterToSave(this);
	}

	protected virtual void OnDestroy() {
		Game.KitchenServices?.ObjectContainer?.UnRegisterObject<Radio>(this);
		Game.SaveLoadManager.UnregisterFromSave(this);
	}

	/// <summary>
	/// The manager fields are assigned only here, so the mode, station and save methods depend on
	/// Start having run. The two speakers are shared MusicManager sources, moved to the radio so
	/// its sound seems to come from the radio.
	/// </summary>
	void Start ()
	{
		LocalSpeaker = MusicManager.Me.RadioLocal;
		uAudioSpeaker = MusicManager.Me.RadiouAudio;
		OwnMusic = GetComponent<RadioOwnMusicMenager>();
		InternetMusic = GetComponent<RadioInternetMenager>();
		LocalStations = GetComponent<RadioLocalStationsMenager>();

		LocalSpeaker.transform.position = transform.position;
		uAudioSpeaker.transform.position = transform.position;

		// The scene's uAudio streamer is found by type, and its player is set to output through
		// the uAudio speaker.
		uAudioStream = FindObjectOfType<uAudio.uAudioStreamer> ();
		uAudio = uAudioStream.my_uAudioPlayer;
		uAudio.myAudioSource = uAudioSpeaker;

		// Starting rotations are kept so that SetFrequency can rotate from a fixed base rather
		// than add to the previous frame's rotation.
		if (pointer != null)
		{
			pointerStartRotation = pointer.rotation;
		}

		if (tunerSellector != null)
		{
			tunerSellectorStartRotation = tunerSellector.rotation;
		}

		// Reads the music volume from the config before anything plays.
		UpdateVolume(true);
	}

	/// <summary>
	/// Nothing runs while the game is paused or a shelter weapon is held. The click lookups discard
	/// their results because OnLeftClick and OnRightClick handle clicks. Only the special action
	/// changes station from here.
	/// </summary>
	void Update ()
	{
		if (GameManager.Paused) return;
		if (BlockInputDueToRifle()) return;

		if(TurnedOn)
		{
			InterpolateFrequency();

			if (IsHovered)
			{
				Game.Input.RightClick.GetButtonDown( true, "tut_turnoff");
				Game.Input.LeftClick.GetButtonDown( true, "tut_nextst");
				if (Game.Input.SpecialAction.GetButtonDown( true,"tut_nexttr"))
				{
					ChangeStation();
				}
			}
		}
		else if (IsHovered)
		{
			Game.Input.LeftClick.GetButtonDown( true, "tut_turnon");
		}
	}

	/// <summary>
	/// Input is blocked only in the Shelter game state, and only while the weapon manager reports a
	/// current weapon.
	/// </summary>
	private bool BlockInputDueToRifle() {
		if(GameManager.Me.GameState.HasFlag(GameState.Shelter)) {
			return Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon != null;
		}
		return false;
	}

	/// <summary>
	/// Turns the radio on if it is off, otherwise advances the mode, then re-applies the hover
	/// state.
	/// </summary>
	public override void OnLeftClick()
	{
		if (BlockInputDueToRifle()) return;

		base.OnLeftClick();
		MasterAudio.PlaySound3DAtTransformAndForget("RadioClick",this.transform);
		
		if (TurnedOn)
		{
			NextMode();
		}
		else
		{
			TurnOn();
		}
		OnHover(true, true);
	}

	public override void OnRightClick()
	{
		base.OnRightClick();
		MasterAudio.PlaySound3DAtTransformAndForget("RadioClick",this.transform);
		if(TurnedOn)
		{
			TurnOff();
		}
	}

	/// <summary>
	/// Returns true only when the scroll was used, which means own-music mode with the radio on.
	/// Otherwise the caller receives false.
	/// </summary>
	public override bool OnScroll(bool next)
	{
		MasterAudio.PlaySound3DAtTransformAndForget("RadioClick", this.transform);
		
		if(ActualMode == Mode.OwnMusic)
		{
			if(TurnedOn)
			{
				if(next)
					OwnMusic.NextSong();
				else
					OwnMusic.PrevSong();

				return true;
			}
			return false;
		}

		return false;
		
	}

	/// <summary>
	/// Subscribers to OnModeChange stop their managers first. Both speakers and the local stations
	/// are then stopped before the next mode's manager starts.
	/// </summary>
	public void NextMode()
	{
		OnModeChange.Invoke();
		LocalSpeaker.Stop();
		uAudioSpeaker.Stop();
		LocalStations.Stop();

		switch (ActualMode)
		{
			case Mode.NormalStations:
				ActualMode = Mode.OwnMusic;
				OwnMusic.Play();
			break;

			case Mode.OwnMusic:
				ActualMode = Mode.InternetStations;
				InternetMusic.Play();
			break;

			case Mode.InternetStations:
				ActualMode = Mode.NormalStations;
				LocalStations.Play();
			break;
		}
	}

	/// <summary>
	/// Sends next or previous to whichever manager matches the current mode. The default is next.
	/// </summary>
	public void ChangeStation(bool next = true)
	{
		switch (ActualMode)
		{
			case Mode.NormalStations:
				if (next)
					LocalStations.NextStation();
				else
					LocalStations.PrevStation();
				break;

			case Mode.InternetStations:
				if (next)
					InternetMusic.NextStation();
				else
					InternetMusic.PrevStation();

				break;

			case Mode.OwnMusic:
				if (next)
					OwnMusic.NextSong();
				else
					OwnMusic.PrevSong();

				break;
		}
	}

	public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
	{
		base.OnHover(over, beforeClick);

		hovered = over;

	}

	/// <summary>
	/// Returns false if the radio is already on. Otherwise it returns true at once, while TurnedOn
	/// becomes true only when the coroutine resumes at the end of the frame.
	/// </summary>
	public bool TurnOn(System.Action callback = null)
	{
		if(TurnedOn)
			return false;

		StartCoroutine(DelayForTurningOn(callback));

		return true;
	}

	/// <summary>
	/// Applies the cached volume, marks the radio on, lights it and starts the current mode's
	/// manager. The callback runs last, and after a load it re-reads the volume from the config.
	/// </summary>
	IEnumerator DelayForTurningOn(System.Action callback = null)
	{
		yield return new WaitForEndOfFrame();
		UpdateVolume();
		TurnedOn = true;
		if (lighting != null)
			lighting.gameObject.SetActive(true);

		switch (ActualMode)
		{
			case Mode.OwnMusic:
				OwnMusic.Play();
				break;
			case Mode.InternetStations:
				InternetMusic.Play();
				break;
			case Mode.NormalStations:
				LocalStations.Play();
				break;
		}

		if(callback != null)
			callback();
	}

	/// <summary>
	/// Returns false if the radio is already off. The OnTurnOff subscribers stop their own sources,
	/// then both speakers are stopped here.
	/// </summary>
	public bool TurnOff()
	{
		if(!TurnedOn)
			return false;

		TurnedOn = false;

		if (lighting != null)
			lighting.gameObject.SetActive(false);
		OnTurnOff();

		LocalSpeaker.Stop();
		uAudioSpeaker.Stop();
		return true;

	}

	/// <summary>
	/// Resets both transforms to their starting rotations, then rotates by the mapped angle, so the
	/// result does not depend on earlier calls. For 100: (100-88)/20 = 0.6, and 100 + (-165 × 0.6)
	/// = 1 degree. 88 gives 100 and 108 gives -65. Values outside the band go past those ends.
	/// </summary>
	public void SetFrequency(float freq)
	{
		if (pointer != null)
		{
			pointer.rotation = pointerStartRotation;
		}

		if (tunerSellector != null)
		{
			tunerSellector.rotation = tunerSellectorStartRotation;
		}

		float angle = (freq - 88) / 20;

		angle = angle88 + ((angle108 - angle88) * angle);

		if (pointer != null)
		{
			pointer.Rotate(0, angle, 0);
		}

		if (tunerSellector != null)
		{

			tunerSellector.Rotate(turnerSellectorAxis, angle);
		}
	}

	/// <summary>
	/// Within 0.3 the current frequency snaps to the target. Otherwise it moves a Time.deltaTime
	/// fraction of the gap each frame. For example, 100 toward 88.8 with a delta of 0.02 gives
	/// 99.776. SetFrequency runs every frame, even after the snap.
	/// </summary>
	void InterpolateFrequency()
	{
		if (Mathf.Abs(currentFrequency - targetFrequency) < 0.3f)
		{
			currentFrequency = targetFrequency;
		}
		else if (Mathf.Abs(currentFrequency - targetFrequency) < 0.01f)
		{
			return;
		}
		else
		{
			currentFrequency = Mathf.Lerp(currentFrequency, targetFrequency, Time.deltaTime);
		}

		SetFrequency(currentFrequency);
	}

	/// <summary>
	/// With readPrefs the cached musicVolume is refreshed from the "audio"/"music" setting, which
	/// defaults to 1. Without it the cached value is applied again.
	/// </summary>
	public void UpdateVolume(bool readPrefs=false)
	{
		if(readPrefs)
			musicVolume = GlobalConfig.GetFloat("audio", "music", 1f);
		Volume = musicVolume;

	}

	//SAVE SECTION
	#region Save
	public ISavePack SaveYourself()
	{
		RadioSave r = new RadioSave();

		r.on = TurnedOn;

		r.stationId = LocalStations.CurrentStationID;

		r.stations = new List<RadioSave.RadioStationSave>();
		r.mode = ActualMode;

		foreach (RadioStation rs in LocalStations.stations)
		{
			RadioSave.RadioStationSave sv = new RadioSave.RadioStationSave();

			sv.id = rs.id;
			sv.currentSong = rs.CurrentSongID;
			sv.currentSongTime = rs.TimeOnCurrentSong;

			r.stations.Add(sv);
		}

		return r;
	}

	public class RadioSave : ISavePack
	{
		[Header("Radio")]

		public bool on;
		public int stationId;
		public List<RadioStationSave> stations;
		public Mode mode;

		/// <summary>
		/// Finds the scene's local stations manager and radio by type. Each station found in the
		/// save resumes its saved track and time, and stations with no saved entry keep their
		/// current track. If the radio was on, mode and station index are restored before TurnOn.
		/// </summary>
		public void AfterLoad()
		{
			RadioLocalStationsMenager r = FindObjectOfType<RadioLocalStationsMenager>();
			Radio rmain = FindObjectOfType<Radio>();
			if (r != null)
			{
				foreach (RadioStation s in r.stations)
				{
					RadioSave.RadioStationSave sav = stations.Find(sss => sss.id == s.id);

					if (sav != null)
					{
						s.PlayTrackNumber(sav.currentSong, sav.currentSongTime);
					}
				}

				if (on)
				{
					rmain.ActualMode = mode;
					r.CurrentStationID = stationId;
					rmain.TurnOn(() => rmain.UpdateVolume(true));
				}
			}
			else
			{
				Debug.LogError("LOAD: Missing Radio");
			}
		}

		public void BeforeSave()
		{
		}

		/// <summary>
		/// Returns false with no data, so this pack has no binary part.
		/// </summary>
		public bool BinaryData(out int id, out byte[] data)
		{
			data = null;
			id = int.MinValue;
			return false;
		}

		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{
		}

		[System.Serializable]
		public class RadioStationSave
		{
			public int id;
			public int currentSong;
			public float currentSongTime;
		}
	}
	#endregion Save
}
