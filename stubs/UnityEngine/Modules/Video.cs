// Stand-in for the Unity engine: VideoPlayer plays nothing on screen but keeps its clip, time and frame running with its own clock (unscaled time) unless set to the game clock, and raises prepareCompleted, started and loopPointReached on the player loop.
using System;
using System.Collections.Generic;

namespace UnityEngine.Video
{
	/// <summary>
	/// Each player adds a weak reference to itself to a shared list when it is constructed, and one
	/// engine-loop hook then ticks every live, active, non-asset player. As a result, preparation
	/// always completes on the next update after Prepare, Play or Pause.
	/// </summary>
	public enum VideoRenderMode
	{
		CameraFarPlane,
		CameraNearPlane,
		RenderTexture,
		MaterialOverride,
		APIOnly
	}

	public enum VideoSource
	{
		VideoClip,
		Url
	}

	public enum VideoAspectRatio
	{
		NoScaling,
		FitVertically,
		FitHorizontally,
		FitInside,
		FitOutside,
		Stretch
	}

	public enum VideoAudioOutputMode
	{
		None,
		AudioSource,
		Direct,
		APIOnly
	}

	public enum VideoTimeSource
	{
		AudioDSPTimeSource,
		GameTimeSource
	}

	public enum VideoTimeReference
	{
		Freerun,
		InternalTime,
		ExternalTime
	}

	public sealed class VideoClip : Object
	{
		private VideoClip()
		{
		}

		public string originalPath { get; set; } = string.Empty;
		public double length { get; set; }
		public double frameRate { get; set; } = 30.0;
		public uint width { get; set; } = 1920;
		public uint height { get; set; } = 1080;
		public ushort audioTrackCount { get; set; }

		public ulong frameCount
		{
			get { return (ulong)Math.Max(0.0, Math.Round(length * frameRate)); }
		}
	}

	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);

		public delegate void ErrorEventHandler(VideoPlayer source, string message);

		public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

		public delegate void TimeEventHandler(VideoPlayer source, double seconds);

		private static readonly List<WeakReference<VideoPlayer>> players = new List<WeakReference<VideoPlayer>>();
		private static bool hooked;

		private readonly Dictionary<ushort, float> trackVolumes = new Dictionary<ushort, float>();
		private readonly Dictionary<ushort, bool> trackMutes = new Dictionary<ushort, bool>();
		private readonly Dictionary<ushort, AudioSource> trackSources = new Dictionary<ushort, AudioSource>();
		private VideoClip videoClip;
		private string videoUrl = string.Empty;
		private bool prepared;
		private bool preparing;
		private bool playing;
		private bool paused;
		private bool startedRaised;
		private double playTime;

		public VideoPlayer()
		{
			lock (players)
			{
				players.Add(new WeakReference<VideoPlayer>(this));
				if (!hooked)
				{
					hooked = true;
					EngineLoop.OnUpdate += UpdateAll;
				}
			}
		}

		public event EventHandler prepareCompleted;
		public event EventHandler loopPointReached;
		public event EventHandler started;
		public event EventHandler frameDropped;
		public event ErrorEventHandler errorReceived;
		public event EventHandler seekCompleted;
		public event TimeEventHandler clockResyncOccurred;
		public event FrameReadyEventHandler frameReady;

		public VideoSource source { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool waitForFirstFrame { get; set; } = true;
		public bool isLooping { get; set; }
		public bool skipOnDrop { get; set; } = true;
		public bool sendFrameReadyEvents { get; set; }
		public float playbackSpeed { get; set; } = 1f;
		public VideoRenderMode renderMode { get; set; } = VideoRenderMode.RenderTexture;
		public RenderTexture targetTexture { get; set; }
		public Camera targetCamera { get; set; }
		public float targetCameraAlpha { get; set; } = 1f;
		public Renderer targetMaterialRenderer { get; set; }
		public string targetMaterialProperty { get; set; } = "_MainTex";
		public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitHorizontally;
		public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
		public VideoTimeSource timeSource { get; set; } = VideoTimeSource.AudioDSPTimeSource;
		public VideoTimeReference timeReference { get; set; }
		public double externalReferenceTime { get; set; }
		public ushort controlledAudioTrackCount { get; set; } = 1;

		public VideoClip clip
		{
			get { return videoClip; }
			set
			{
				if (videoClip != value)
				{
					videoClip = value;
					ResetPlayback();
				}
			}
		}

		public string url
		{
			get { return videoUrl; }
			set
			{
				if (videoUrl != value)
				{
					videoUrl = value ?? string.Empty;
					ResetPlayback();
				}
			}
		}

		private void ResetPlayback()
		{
			prepared = false;
			preparing = false;
			playing = false;
			paused = false;
			playTime = 0;
		}

		private bool HasSource
		{
			get { return source == VideoSource.Url ? !string.IsNullOrEmpty(videoUrl) : videoClip != null; }
		}

		public double length
		{
			// A URL source always reports length 0 in this stub, so it never reaches its end or
			// raises loopPointReached, unlike Unity, which reads the length from the media once
			// prepared.
			get { return source == VideoSource.VideoClip && videoClip != null ? videoClip.length : 0.0; }
		}

		public double frameRate
		{
			get { return source == VideoSource.VideoClip && videoClip != null ? videoClip.frameRate : 30.0; }
		}

		public ulong frameCount
		{
			get { return (ulong)Math.Max(0.0, Math.Round(length * frameRate)); }
		}

		public uint width
		{
			get { return videoClip != null ? videoClip.width : 0u; }
		}

		public uint height
		{
			get { return videoClip != null ? videoClip.height : 0u; }
		}

		public bool isPrepared
		{
			get { return prepared; }
		}

		public bool isPlaying
		{
			get { return playing && !paused; }
		}

		public bool isPaused
		{
			get { return paused; }
		}

		public bool canSetTime
		{
			get { return true; }
		}

		public bool canSetPlaybackSpeed
		{
			get { return true; }
		}

		public bool canStep
		{
			get { return true; }
		}

		public bool canSetSkipOnDrop
		{
			get { return true; }
		}

		public bool canSetTimeSource
		{
			get { return true; }
		}

		public bool canSetDirectAudioVolume
		{
			get { return true; }
		}

		public ushort audioTrackCount
		{
			get { return videoClip != null ? videoClip.audioTrackCount : (ushort)0; }
		}

		public static ushort controlledAudioTrackMaxCount
		{
			get { return 64; }
		}

		/// The rendered frame: the target render texture when there is one.
		public Texture texture
		{
			// With no target texture, as in APIOnly or camera modes, this stays null in this stub,
			// unlike Unity, which gives its own texture holding the current frame once prepared.
			get { return prepared ? targetTexture : null; }
		}

		public double time
		{
			get { return playTime; }
			set
			{
				// In this stub seekCompleted fires at once, inside the setter, unlike Unity, where
				// the seek runs asynchronously and the event comes afterward.
				playTime = Math.Max(0.0, value);
				if (seekCompleted != null)
				{
					seekCompleted(this);
				}
			}
		}

		public double clockTime
		{
			get { return playTime; }
		}

		public long frame
		{
			get { return (long)Math.Floor(playTime * frameRate); }
			set { time = frameRate > 0 ? value / frameRate : 0.0; }
		}

		public void Prepare()
		{
			if (prepared || preparing)
			{
				return;
			}
			if (!HasSource)
			{
				if (errorReceived != null)
				{
					errorReceived(this, "No video source set");
				}
				return;
			}
			preparing = true;
		}

		public void Play()
		{
			if (!HasSource)
			{
				return;
			}
			if (!prepared)
			{
				Prepare();
			}
			playing = true;
			paused = false;
			startedRaised = false;
		}

		public void Pause()
		{
			if (!HasSource)
			{
				return;
			}
			if (!prepared)
			{
				Prepare();
			}
			playing = true;
			paused = true;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			prepared = false;
			preparing = false;
			playTime = 0;
		}

		public void StepForward()
		{
			if (frameRate > 0)
			{
				playTime += 1.0 / frameRate;
			}
			paused = true;
			playing = true;
		}

		public void SetDirectAudioVolume(ushort trackIndex, float volume)
		{
			trackVolumes[trackIndex] = Math.Max(0f, Math.Min(1f, volume));
		}

		public float GetDirectAudioVolume(ushort trackIndex)
		{
			float volume;
			return trackVolumes.TryGetValue(trackIndex, out volume) ? volume : 1f;
		}

		public void SetDirectAudioMute(ushort trackIndex, bool mute)
		{
			trackMutes[trackIndex] = mute;
		}

		public bool GetDirectAudioMute(ushort trackIndex)
		{
			bool mute;
			return trackMutes.TryGetValue(trackIndex, out mute) && mute;
		}

		public void EnableAudioTrack(ushort trackIndex, bool enabled)
		{
			SetDirectAudioMute(trackIndex, !enabled);
		}

		public bool IsAudioTrackEnabled(ushort trackIndex)
		{
			return !GetDirectAudioMute(trackIndex);
		}

		public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
		{
			trackSources[trackIndex] = source;
		}

		public AudioSource GetTargetAudioSource(ushort trackIndex)
		{
			AudioSource source;
			return trackSources.TryGetValue(trackIndex, out source) ? source : null;
		}

		private static void UpdateAll()
		{
			List<VideoPlayer> live = new List<VideoPlayer>();
			lock (players)
			{
				for (int i = players.Count - 1; i >= 0; i--)
				{
					VideoPlayer p;
					if (!players[i].TryGetTarget(out p) || p.isDestroyed)
					{
						players.RemoveAt(i);
						continue;
					}
					live.Add(p);
				}
			}
			foreach (VideoPlayer p in live)
			{
				if (p.gameObject != null && !p.gameObject.isAsset && p.isActiveAndEnabled)
				{
					p.Tick();
				}
			}
		}

		/// One frame: preparation finishes, then time runs; reaching the end raises loopPointReached and loops or stops.
		private void Tick()
		{
			if (preparing)
			{
				preparing = false;
				prepared = true;
				if (prepareCompleted != null)
				{
					prepareCompleted(this);
				}
				return;
			}
			if (!prepared || !playing || paused)
			{
				return;
			}
			if (!startedRaised)
			{
				startedRaised = true;
				if (started != null)
				{
					started(this);
				}
			}
			long before = frame;
			playTime += (timeSource == VideoTimeSource.GameTimeSource ? Time.deltaTime : Time.unscaledDeltaTime) * playbackSpeed;
			if (sendFrameReadyEvents && frameReady != null && frame != before)
			{
				frameReady(this, frame);
			}
			double len = length;
			if (len > 0 && playTime >= len)
			{
				if (loopPointReached != null)
				{
					loopPointReached(this);
				}
				if (isLooping)
				{
					playTime %= len;
				}
				else
				{
					playTime = len;
					playing = false;
				}
			}
		}
	}
}
