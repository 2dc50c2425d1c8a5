// Stand-in for uAudio (MP3 player and streamer): keeps file, position and playback state, reads a file's length; plays no sound.
using System;
using System.IO;
using UnityEngine;
using uAudio.uAudio_backend;

namespace uAudio.uAudio_backend
{
	public enum PlayBackState
	{
		Stopped,
		Playing,
		Paused
	}
}

namespace uAudio
{
	public class uAudioPlayer : MonoBehaviour
	{
		public AudioSource myAudioSource;
		public float volume = 1f;

		public string CurrentFile { get; private set; }
		public PlayBackState PlaybackState { get; private set; } = PlayBackState.Stopped;
		public TimeSpan StartPosition { get; private set; }

		/// <summary>Length of the loaded file in seconds (0 when it cannot be read).</summary>
		public double SongLength { get; private set; }

		public event Action<PlayBackState> sendPlaybackState;

		public void LoadFile(string path)
		{
			CurrentFile = path;
			SongLength = AudioFileLength.Seconds(path);
		}

		public void Play(TimeSpan start)
		{
			StartPosition = start;
			SetState(PlayBackState.Playing);
		}

		public void Pause()
		{
			if (PlaybackState == PlayBackState.Playing)
			{
				SetState(PlayBackState.Paused);
			}
		}

		public void Stop()
		{
			SetState(PlayBackState.Stopped);
		}

		private void SetState(PlayBackState state)
		{
			if (PlaybackState != state)
			{
				PlaybackState = state;
				sendPlaybackState?.Invoke(state);
			}
		}
	}

	public class uAudioStreamer : MonoBehaviour
	{
		public float maxBufferTime = 10f;
		public bool ForceBuffering;
		private uAudioPlayer player;

		public string CurrentUrl { get; private set; }
		public PlayBackState PlaybackState { get; private set; } = PlayBackState.Stopped;

		public event Action<PlayBackState> sendPlaybackState;

		public uAudioPlayer my_uAudioPlayer
		{
			get
			{
				if (player == null)
				{
					player = GetComponent<uAudioPlayer>() ?? gameObject.AddComponent<uAudioPlayer>();
				}
				return player;
			}
		}

		public void SetFile(string url)
		{
			CurrentUrl = url;
		}

		/// <summary>
		/// Only sets the state and raises sendPlaybackState; nothing is fetched from CurrentUrl or
		/// buffered, so maxBufferTime and ForceBuffering have no effect, unlike uAudio's streamer,
		/// which downloads and plays the URL.
		/// </summary>
		public void Play()
		{
			SetState(PlayBackState.Playing);
		}

		public void Stop()
		{
			SetState(PlayBackState.Stopped);
		}

		private void SetState(PlayBackState state)
		{
			if (PlaybackState != state)
			{
				PlaybackState = state;
				sendPlaybackState?.Invoke(state);
			}
		}
	}

	/// <summary>Reads the play length of WAV files (from the header) and MP3 files (from the first frame's bit rate).</summary>
	internal static class AudioFileLength
	{
		private static readonly int[] mpeg1Layer3 = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 };
		private static readonly int[] mpeg2Layer3 = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };

		internal static double Seconds(string path)
		{
			try
			{
				var bytes = File.ReadAllBytes(path);
				if (bytes.Length > 44 && bytes[0] == 'R' && bytes[1] == 'I' && bytes[2] == 'F' && bytes[3] == 'F')
				{
					var byteRate = BitConverter.ToInt32(bytes, 28);
					return byteRate > 0 ? (bytes.Length - 44) / (double)byteRate : 0;
				}
				var start = 0;
				if (bytes.Length > 10 && bytes[0] == 'I' && bytes[1] == 'D' && bytes[2] == '3')
				{
					start = 10 + ((bytes[6] & 0x7F) << 21 | (bytes[7] & 0x7F) << 14 | (bytes[8] & 0x7F) << 7 | (bytes[9] & 0x7F));
				}
				for (var i = start; i + 3 < bytes.Length; i++)
				{
					if (bytes[i] != 0xFF || (bytes[i + 1] & 0xE0) != 0xE0)
					{
						continue;
					}
					var mpeg1 = (bytes[i + 1] & 0x18) == 0x18;
					var kbps = (mpeg1 ? mpeg1Layer3 : mpeg2Layer3)[bytes[i + 2] >> 4];
					if (kbps > 0)
					{
						return (bytes.Length - i) * 8.0 / (kbps * 1000.0);
					}
				}
			}
			catch (Exception)
			{
			}
			return 0;
		}
	}
}
