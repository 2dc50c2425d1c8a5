// Stand-in for the Unity engine: audio sources, clips, listeners and mixers keep what callers set; a source plays silently for its clip's length (scaled by pitch) unless it loops.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom
	}

	public enum AudioVelocityUpdateMode
	{
		Auto,
		Fixed,
		Dynamic
	}

	public enum AudioDataLoadState
	{
		Unloaded,
		Loading,
		Loaded,
		Failed
	}

	public enum AudioClipLoadType
	{
		DecompressOnLoad,
		CompressedInMemory,
		Streaming
	}

	public enum AudioSpeakerMode
	{
		Mono = 1,
		Stereo = 2,
		Quad = 3,
		Surround = 4,
		Mode5point1 = 5,
		Mode7point1 = 6,
		Prologic = 7
	}

	public enum FFTWindow
	{
		Rectangular,
		Triangle,
		Hamming,
		Hanning,
		Blackman,
		BlackmanHarris
	}

	public enum AudioSourceCurveType
	{
		CustomRolloff,
		SpatialBlend,
		ReverbZoneMix,
		Spread
	}

	/// Sample data kept in memory: GetData and SetData copy real samples.
	public sealed class AudioClip : Object
	{
		public delegate void PCMReaderCallback(float[] data);

		public delegate void PCMSetPositionCallback(int position);

		private float[] data = new float[0];
		private int sampleCount;
		private int channelCount = 1;
		private int sampleRate = 44100;
		private float clipLength;

		private AudioClip()
		{
		}

		/// Seconds; asset data sets it for loaded clips, Create computes it from samples and frequency.
		public float length
		{
			get { return sampleCount > 0 && sampleRate > 0 ? (float)sampleCount / sampleRate : clipLength; }
			set { clipLength = value; }
		}

		public int samples
		{
			get { return sampleCount > 0 ? sampleCount : (int)(clipLength * sampleRate); }
		}

		public int channels
		{
			get { return channelCount; }
		}

		public int frequency
		{
			get { return sampleRate; }
		}

		public bool ambisonic { get; private set; }
		public AudioClipLoadType loadType { get; private set; }
		public bool preloadAudioData { get; private set; } = true;
		public bool loadInBackground { get; private set; }
		public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;

		public bool isReadyToPlay
		{
			get { return loadState == AudioDataLoadState.Loaded; }
		}

		/// <summary>
		/// Loading always succeeds at once in this stub, with no asynchronous Loading state, unlike
		/// Unity, where loading can happen in the background.
		/// </summary>
		public bool LoadAudioData()
		{
			loadState = AudioDataLoadState.Loaded;
			return true;
		}

		public bool UnloadAudioData()
		{
			loadState = AudioDataLoadState.Unloaded;
			return true;
		}

		public bool GetData(float[] data, int offsetSamples)
		{
			if (data == null)
			{
				return false;
			}
			int start = offsetSamples * channelCount;
			for (int i = 0; i < data.Length; i++)
			{
				int index = start + i;
				data[i] = this.data.Length > 0 ? this.data[index % this.data.Length] : 0f;
			}
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			if (data == null)
			{
				return false;
			}
			int start = offsetSamples * channelCount;
			int needed = start + data.Length;
			if (this.data.Length < needed && sampleCount == 0)
			{
				Array.Resize(ref this.data, needed);
			}
			for (int i = 0; i < data.Length && this.data.Length > 0; i++)
			{
				this.data[(start + i) % this.data.Length] = data[i];
			}
			return true;
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return Create(name, lengthSamples, channels, frequency, stream, null, null);
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback)
		{
			return Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);
		}

		/// <summary>
		/// The PCM reader callback is called once here, with the whole zeroed buffer, and the
		/// position callback is ignored; Unity calls the reader callback in chunks as data is
		/// needed.
		/// </summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
		{
			if (channels <= 0 || frequency <= 0 || lengthSamples <= 0)
			{
				throw new ArgumentException("AudioClip.Create: lengthSamples, channels and frequency must be positive");
			}
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.sampleCount = lengthSamples;
			clip.channelCount = channels;
			clip.sampleRate = frequency;
			clip.data = new float[lengthSamples * channels];
			clip.loadType = stream ? AudioClipLoadType.Streaming : AudioClipLoadType.DecompressOnLoad;
			if (pcmreadercallback != null)
			{
				pcmreadercallback(clip.data);
			}
			return clip;
		}
	}

	public class AudioBehaviour : Behaviour
	{
	}

	/// Plays silently: isPlaying holds for the clip's length over pitch (forever when looping) from Play.
	public sealed class AudioSource : AudioBehaviour
	{
		private readonly Dictionary<AudioSourceCurveType, AnimationCurve> curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
		private bool playing;
		private bool paused;
		private double startDsp;
		private float startOffset;
		private float pausedAt;
		private double oneShotEnd;
		private double scheduledEnd = double.PositiveInfinity;

		public AudioClip clip { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool bypassEffects { get; set; }
		public bool bypassListenerEffects { get; set; }
		public bool bypassReverbZones { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public int priority { get; set; } = 128;
		public float panStereo { get; set; }
		public float spatialBlend { get; set; }
		public bool spatialize { get; set; }
		public bool spatializePostEffects { get; set; }
		public float reverbZoneMix { get; set; } = 1f;
		public float dopplerLevel { get; set; } = 1f;
		public float spread { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public AudioVelocityUpdateMode velocityUpdateMode { get; set; }

		private float pitchValue = 1f;

		public float pitch
		{
			get { return pitchValue; }
			set
			{
				if (playing && !paused)
				{
					startOffset = time;
					startDsp = AudioSettings.dspTime;
				}
				pitchValue = value;
			}
		}

		private double Now
		{
			get { return AudioSettings.dspTime; }
		}

		private float ClipLength
		{
			get { return clip != null ? clip.length : 0f; }
		}

		private bool Finished
		{
			get
			{
				if (Now >= scheduledEnd)
				{
					return true;
				}
				if (loop)
				{
					return false;
				}
				return Math.Abs(pitchValue) < 1e-6f ? false : startOffset + (Now - startDsp) * Math.Abs(pitchValue) >= ClipLength;
			}
		}

		public bool isPlaying
		{
			get
			{
				if (playing && !paused && Finished)
				{
					playing = false;
					startOffset = 0f;
				}
				return (playing && !paused) || Now < oneShotEnd;
			}
		}

		/// <summary>
		/// Always false in this stub, unlike Unity, which reports true when the source's voice has
		/// been virtualized.
		/// </summary>
		public bool isVirtual
		{
			get { return false; }
		}

		/// Seconds into the clip.
		public float time
		{
			get
			{
				if (!playing)
				{
					return 0f;
				}
				float t = paused ? pausedAt : startOffset + (float)((Now - startDsp) * Math.Abs(pitchValue));
				float len = ClipLength;
				if (len <= 0f)
				{
					return 0f;
				}
				return loop ? t % len : Math.Min(t, len);
			}
			set
			{
				startOffset = Math.Max(0f, value);
				startDsp = Now;
				pausedAt = startOffset;
			}
		}

		public int timeSamples
		{
			get { return clip != null ? (int)(time * clip.frequency) : 0; }
			set { time = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f; }
		}

		public void Play()
		{
			if (clip == null)
			{
				return;
			}
			playing = true;
			paused = false;
			startDsp = Now;
			startOffset = pausedAt = 0f;
			scheduledEnd = double.PositiveInfinity;
		}

		public void Play(ulong delay)
		{
			Play();
			startDsp = Now + delay / 44100.0;
		}

		public void PlayDelayed(float delay)
		{
			Play();
			startDsp = Now + delay;
			startOffset = 0f;
		}

		public void PlayScheduled(double time)
		{
			Play();
			startDsp = time;
		}

		public void SetScheduledStartTime(double time)
		{
			startDsp = time;
		}

		public void SetScheduledEndTime(double time)
		{
			scheduledEnd = time;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
			{
				return;
			}
			double end = Now + clip.length / Math.Max(1e-6f, Math.Abs(pitchValue));
			oneShotEnd = Math.Max(oneShotEnd, end);
		}

		public void Stop()
		{
			playing = false;
			paused = false;
			startOffset = pausedAt = 0f;
			oneShotEnd = 0;
		}

		public void Stop(bool stopOneShots)
		{
			Stop();
		}

		public void Pause()
		{
			if (playing && !paused)
			{
				pausedAt = time;
				paused = true;
			}
		}

		public void UnPause()
		{
			if (paused)
			{
				paused = false;
				startOffset = pausedAt;
				startDsp = Now;
			}
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			PlayClipAtPoint(clip, position, 1f);
		}

		/// Like Unity: a temporary object with a source that plays the clip and is destroyed when it ends.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null)
			{
				return;
			}
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.spatialBlend = 1f;
			source.volume = volume;
			source.Play();
			Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}

		public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve)
		{
			curves[type] = curve;
		}

		public AnimationCurve GetCustomCurve(AudioSourceCurveType type)
		{
			AnimationCurve curve;
			return curves.TryGetValue(type, out curve) ? curve : null;
		}

		/// Silence: nothing is mixed here.
		public void GetOutputData(float[] samples, int channel)
		{
			Array.Clear(samples, 0, samples.Length);
		}

		public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			Array.Clear(samples, 0, samples.Length);
		}
	}

	public sealed class AudioListener : AudioBehaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
		public AudioVelocityUpdateMode velocityUpdateMode { get; set; }

		/// <summary>
		/// Zero-filled in this stub, unlike Unity, which returns the mixed listener output.
		/// </summary>
		public static void GetOutputData(float[] samples, int channel)
		{
			Array.Clear(samples, 0, samples.Length);
		}

		/// <summary>
		/// Zero-filled in this stub, unlike Unity, which returns the listener's spectrum.
		/// </summary>
		public static void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			Array.Clear(samples, 0, samples.Length);
		}
	}

	public struct AudioConfiguration
	{
		public AudioSpeakerMode speakerMode;
		public int dspBufferSize;
		public int sampleRate;
		public int numRealVoices;
		public int numVirtualVoices;
	}

	public sealed class AudioSettings
	{
		public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

		private static AudioConfiguration configuration = new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo, dspBufferSize = 1024, sampleRate = 48000, numRealVoices = 32, numVirtualVoices = 512 };

		public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;

		/// The audio clock runs with the game's unscaled time.
		public static double dspTime
		{
			get { return Time.unscaledTimeAsDouble; }
		}

		public static int outputSampleRate
		{
			get { return configuration.sampleRate; }
		}

		public static AudioSpeakerMode speakerMode
		{
			get { return configuration.speakerMode; }
			set { configuration.speakerMode = value; }
		}

		/// <summary>
		/// A fixed Stereo value in this stub, unlike Unity, which reports what the output device
		/// supports.
		/// </summary>
		public static AudioSpeakerMode driverCapabilities
		{
			get { return AudioSpeakerMode.Stereo; }
		}

		public static AudioConfiguration GetConfiguration()
		{
			return configuration;
		}

		/// <summary>
		/// Only the stored configuration and the event change in this stub; Unity also restarts the
		/// audio system with the new settings.
		/// </summary>
		public static bool Reset(AudioConfiguration config)
		{
			configuration = config;
			if (OnAudioConfigurationChanged != null)
			{
				OnAudioConfigurationChanged(false);
			}
			return true;
		}

		/// <summary>
		/// The buffer count is always 4 in this stub, unlike Unity, which reports the driver's
		/// count.
		/// </summary>
		public static void GetDSPBufferSize(out int bufferLength, out int numBuffers)
		{
			bufferLength = configuration.dspBufferSize;
			numBuffers = 4;
		}
	}
}

namespace UnityEngine.Audio
{
	public enum AudioMixerUpdateMode
	{
		Normal,
		UnscaledTime
	}

	/// Exposed parameters keep the values set; groups and snapshots are found by name (created on first ask, as the asset's data is not read).
	public class AudioMixer : Object
	{
		private Dictionary<string, float> parameters = new Dictionary<string, float>();
		private List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
		private List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

		public AudioMixerGroup outputAudioMixerGroup { get; set; }
		public AudioMixerUpdateMode updateMode { get; set; }

		public bool SetFloat(string name, float value)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return parameters.TryGetValue(name ?? string.Empty, out value);
		}

		public bool ClearFloat(string name)
		{
			return parameters.Remove(name ?? string.Empty);
		}

		public AudioMixerGroup AddGroup(string name)
		{
			AudioMixerGroup group = new AudioMixerGroup();
			group.name = name;
			group.audioMixer = this;
			groups.Add(group);
			return group;
		}

		/// Groups whose path contains subPath ("Master/SFX" style names); the first ask of an unknown name makes it.
		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			List<AudioMixerGroup> result = groups.FindAll(g => g.name.IndexOf(subPath ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0);
			if (result.Count == 0 && !string.IsNullOrEmpty(subPath))
			{
				result.Add(AddGroup(subPath));
			}
			return result.ToArray();
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			AudioMixerSnapshot snapshot = snapshots.Find(s => s.name == name);
			if (snapshot == null)
			{
				snapshot = new AudioMixerSnapshot();
				snapshot.name = name;
				snapshot.audioMixer = this;
				snapshots.Add(snapshot);
			}
			return snapshot;
		}

		public AudioMixerSnapshot currentSnapshot { get; internal set; }

		/// <summary>
		/// No blend happens in this stub: the snapshot with the highest weight becomes current at
		/// once, and timeToReach is ignored. Ties keep the earlier one. Unity mixes all the
		/// snapshots by weight over timeToReach.
		/// </summary>
		public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
		{
			int best = -1;
			for (int i = 0; i < snapshots.Length; i++)
			{
				if (best < 0 || weights[i] > weights[best])
				{
					best = i;
				}
			}
			if (best >= 0)
			{
				currentSnapshot = snapshots[best];
			}
		}
	}

	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; internal set; }
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; internal set; }

		/// <summary>
		/// Switches at once and ignores timeToReach in this stub, unlike Unity, which transitions
		/// over that many seconds.
		/// </summary>
		public void TransitionTo(float timeToReach)
		{
			if (audioMixer != null)
			{
				audioMixer.currentSnapshot = this;
			}
		}
	}
}
