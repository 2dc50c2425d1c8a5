// Stand-in for Master Audio (DarkTonic.MasterAudio): sound groups that play nothing but keep their state.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	/// <summary>
	/// The sound groups by name, each with a few voices (variations). Playing takes a free voice of the
	/// group, or restarts the oldest one when all are busy; a voice plays until it is stopped or faded out.
	/// Every group name is known, since nothing in the game creates groups at run time. A reset of the
	/// player loop forgets all groups and volumes.
	/// </summary>
	public static class MasterAudio
	{
		public const int VoicesPerGroup = 4;

		private static readonly Dictionary<string, SoundGroup> groups = new Dictionary<string, SoundGroup>();
		private static readonly Dictionary<string, float> busVolumes = new Dictionary<string, float>();
		private static float masterVolumeLevel = 1f;
		private static long playCounter;

		static MasterAudio()
		{
			EngineLoop.OnReset += () =>
			{
				groups.Clear();
				busVolumes.Clear();
				masterVolumeLevel = 1f;
				MixerMuted = false;
				IsPaused = false;
			};
		}

		public static float MasterVolumeLevel
		{
			get { return masterVolumeLevel; }
			set { masterVolumeLevel = Mathf.Clamp01(value); }
		}

		public static bool MixerMuted { get; private set; }

		public static bool IsPaused { get; private set; }

		private sealed class SoundGroup
		{
			public string name;
			public float volume = 1f;
			public readonly List<SoundGroupVariation> voices = new List<SoundGroupVariation>();
		}

		/// <summary>
		/// A group that does not exist is created on demand, so no call here ever fails on an
		/// unknown name; Master Audio itself plays nothing for a group it does not have.
		/// </summary>
		private static SoundGroup Group(string name)
		{
			SoundGroup group;
			if (!groups.TryGetValue(name, out group))
			{
				group = new SoundGroup { name = name };
				groups.Add(name, group);
			}
			return group;
		}

		private static IEnumerable<SoundGroupVariation> Playing(string groupName, Transform source)
		{
			List<SoundGroupVariation> found = new List<SoundGroupVariation>();
			foreach (SoundGroup group in groups.Values)
			{
				if (groupName != null && group.name != groupName)
				{
					continue;
				}
				foreach (SoundGroupVariation voice in group.voices)
				{
					if (voice.isActive && (source == null || voice.SourceTransform == source))
					{
						found.Add(voice);
					}
				}
			}
			return found;
		}

		/// <summary>
		/// volumePercentage is stored as the voice's VarVolume as it stands. Group, bus and master
		/// volumes are kept but never applied to a voice, unlike Master Audio, which combines them
		/// into the volume it plays.
		/// </summary>
		private static PlaySoundResult Play(string sType, float volumePercentage, float? pitch, float delaySoundTime, string variationName, Transform source, Vector3? position, bool follow)
		{
			PlaySoundResult result = new PlaySoundResult();
			if (string.IsNullOrEmpty(sType))
			{
				return result;
			}
			SoundGroup group = Group(sType);
			SoundGroupVariation voice = null;
			if (!string.IsNullOrEmpty(variationName))
			{
				voice = group.voices.Find(v => v.VariationName == variationName);
				if (voice == null)
				{
					voice = new SoundGroupVariation(sType, variationName);
					group.voices.Add(voice);
				}
			}
			else
			{
				voice = group.voices.Find(v => !v.isActive);
				if (voice == null && group.voices.Count < VoicesPerGroup)
				{
					voice = new SoundGroupVariation(sType, sType + " " + (group.voices.Count + 1));
					group.voices.Add(voice);
				}
				if (voice == null)
				{
					voice = group.voices[0];
					foreach (SoundGroupVariation v in group.voices)
					{
						if (v.playOrder < voice.playOrder)
						{
							voice = v;
						}
					}
				}
			}
			voice.Start(volumePercentage, pitch, delaySoundTime, source, position ?? (source != null ? source.position : Vector3.zero), follow, ++playCounter);
			result.SoundPlayed = delaySoundTime <= 0f;
			result.SoundScheduled = delaySoundTime > 0f;
			result.ActingVariation = voice;
			return result;
		}

		/// <summary>
		/// timeToSchedulePlay, isChaining and isSingleSubscribedPlay are accepted and ignored here,
		/// as in the other play methods; Master Audio uses timeToSchedulePlay to schedule when
		/// playback starts.
		/// </summary>
		public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, null, null, false);
		}

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
		{
			PlaySoundResult result = Play(sType, volumePercentage, pitch, delaySoundTime, variationName, null, null, false);
			return result.SoundPlayed || result.SoundScheduled;
		}

		public static PlaySoundResult PlaySound3DAtVector3(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, null, sourcePosition, false);
		}

		public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
		{
			PlaySoundResult result = Play(sType, volumePercentage, pitch, delaySoundTime, variationName, null, sourcePosition, false);
			return result.SoundPlayed || result.SoundScheduled;
		}

		public static PlaySoundResult PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, sourceTrans, null, false);
		}

		public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
		{
			PlaySoundResult result = Play(sType, volumePercentage, pitch, delaySoundTime, variationName, sourceTrans, null, false);
			return result.SoundPlayed || result.SoundScheduled;
		}

		public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
		{
			return Play(sType, volumePercentage, pitch, delaySoundTime, variationName, sourceTrans, null, true);
		}

		public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
		{
			PlaySoundResult result = Play(sType, volumePercentage, pitch, delaySoundTime, variationName, sourceTrans, null, true);
			return result.SoundPlayed || result.SoundScheduled;
		}

		public static bool IsSoundGroupPlaying(string sType)
		{
			foreach (SoundGroupVariation voice in Playing(sType, null))
			{
				if (voice.IsPlaying)
				{
					return true;
				}
			}
			return false;
		}

		public static bool IsTransformPlayingSoundGroup(string sType, Transform sourceTrans)
		{
			if (sourceTrans == null)
			{
				return false;
			}
			foreach (SoundGroupVariation voice in Playing(sType, sourceTrans))
			{
				if (voice.IsPlaying)
				{
					return true;
				}
			}
			return false;
		}

		public static void StopAllOfSound(string sType)
		{
			foreach (SoundGroupVariation voice in Playing(sType, null))
			{
				voice.Stop();
			}
		}

		public static void StopAllSoundsOfTransform(Transform sourceTrans)
		{
			if (sourceTrans == null)
			{
				return;
			}
			foreach (SoundGroupVariation voice in Playing(null, sourceTrans))
			{
				voice.Stop();
			}
		}

		public static void StopSoundGroupOfTransform(Transform sourceTrans, string sType)
		{
			if (sourceTrans == null)
			{
				return;
			}
			foreach (SoundGroupVariation voice in Playing(sType, sourceTrans))
			{
				voice.Stop();
			}
		}

		public static void StopEverything()
		{
			foreach (SoundGroupVariation voice in Playing(null, null))
			{
				voice.Stop();
			}
		}

		public static void FadeOutAllOfSound(string sType, float fadeTime)
		{
			foreach (SoundGroupVariation voice in Playing(sType, null))
			{
				voice.FadeOutNow(fadeTime);
			}
		}

		public static void FadeOutSoundGroupOfTransform(Transform sourceTrans, string sType, float fadeTime = 1f)
		{
			if (sourceTrans == null)
			{
				return;
			}
			foreach (SoundGroupVariation voice in Playing(sType, sourceTrans))
			{
				voice.FadeOutNow(fadeTime);
			}
		}

		public static void ChangeVariationPitch(string sType, bool changeAllVariations, string variationName, float pitch)
		{
			if (string.IsNullOrEmpty(sType))
			{
				return;
			}
			foreach (SoundGroupVariation voice in Group(sType).voices)
			{
				if (changeAllVariations || voice.VariationName == variationName)
				{
					voice.Pitch = pitch;
				}
			}
		}

		public static void SetGroupVolume(string sType, float volumeLevel)
		{
			if (!string.IsNullOrEmpty(sType))
			{
				Group(sType).volume = Mathf.Clamp01(volumeLevel);
			}
		}

		public static float GetGroupVolume(string sType)
		{
			return string.IsNullOrEmpty(sType) ? 0f : Group(sType).volume;
		}

		public static void SetBusVolumeByName(string busName, float newVolume)
		{
			if (!string.IsNullOrEmpty(busName))
			{
				busVolumes[busName] = Mathf.Clamp01(newVolume);
			}
		}

		/// <summary>
		/// Only sets the flag that MixerMuted reports and changes no voice, whereas Master Audio
		/// silences its output.
		/// </summary>
		public static void MuteEverything()
		{
			MixerMuted = true;
		}

		public static void UnmuteEverything()
		{
			MixerMuted = false;
		}

		/// <summary>
		/// Pauses no voice itself: voices keep isActive and only IsPlaying reads this flag, so
		/// after UnpauseEverything they count as playing again.
		/// </summary>
		public static void PauseEverything()
		{
			IsPaused = true;
		}

		public static void UnpauseEverything()
		{
			IsPaused = false;
		}
	}

	/// <summary>What a play call did: whether the sound started now or after its delay, and on which voice.</summary>
	public class PlaySoundResult
	{
		public bool SoundPlayed { get; set; }

		public bool SoundScheduled { get; set; }

		public SoundGroupVariation ActingVariation { get; set; }
	}

	/// <summary>One voice of a sound group: whether it plays, its volume, pitch and source.</summary>
	public class SoundGroupVariation
	{
		internal bool isActive;
		internal long playOrder;
		private Tween fade;

		internal SoundGroupVariation(string groupName, string variationName)
		{
			GroupName = groupName;
			VariationName = variationName;
		}

		public string GroupName { get; private set; }

		public string VariationName { get; private set; }

		public float VarVolume { get; set; }

		public float Pitch { get; set; } = 1f;

		public float DelaySeconds { get; private set; }

		public Transform SourceTransform { get; private set; }

		public Vector3 Position { get; private set; }

		public bool FollowsSource { get; private set; }

		public float fadeOutTime = 1f;

		/// <summary>Playing and not paused by MasterAudio.PauseEverything.</summary>
		public bool IsPlaying
		{
			get { return isActive && !MasterAudio.IsPaused; }
		}

		internal void Start(float volume, float? pitch, float delay, Transform source, Vector3 position, bool follow, long order)
		{
			KillFade();
			isActive = true;
			playOrder = order;
			VarVolume = volume;
			if (pitch.HasValue)
			{
				Pitch = pitch.Value;
			}
			DelaySeconds = delay;
			SourceTransform = source;
			Position = position;
			FollowsSource = follow;
		}

		public void Stop()
		{
			KillFade();
			isActive = false;
			SourceTransform = null;
		}

		/// <summary>Changes the volume over fadeTime seconds of the player loop.</summary>
		public void FadeToVolume(float newVolume, float fadeTime)
		{
			KillFade();
			if (fadeTime <= 0f)
			{
				VarVolume = newVolume;
				return;
			}
			fade = DOTween.To(() => VarVolume, x => VarVolume = x, newVolume, fadeTime).SetEase(Ease.Linear);
		}

		public void FadeOutNow()
		{
			FadeOutNow(fadeOutTime);
		}

		/// <summary>Fades to silence over fadeTime seconds, then stops.</summary>
		public void FadeOutNow(float fadeTime)
		{
			if (!isActive)
			{
				return;
			}
			KillFade();
			if (fadeTime <= 0f)
			{
				Stop();
				return;
			}
			fade = DOTween.To(() => VarVolume, x => VarVolume = x, 0f, fadeTime).SetEase(Ease.Linear).OnComplete(Stop);
		}

		private void KillFade()
		{
			if (fade != null)
			{
				Tween running = fade;
				fade = null;
				running.Kill();
			}
		}
	}
}
