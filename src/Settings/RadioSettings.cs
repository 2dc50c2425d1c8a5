/*
 * Holds radio settings: a custom music folder kept in GlobalConfig, the last selected song index
 * kept in PlayerPrefs, and stream paths with display names saved to a text file. The constructor
 * reads the stream file, first creating its directory and an empty file if they are missing.
 * ChangeStreams replaces both lists, rewrites the file and raises StreamsChanged. StreamsPaths and
 * StreamsNames are parallel lists matched by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CS.Settings.INI;
using UnityEngine;

namespace Settings
{
	public class RadioSettings
	{
		public event Action OwnMusicDirectoryPathChanged;

		public event Action StreamsChanged;

		private const char STREAMS_FILE_SEPARATOR = ';';

		private List<string> allowedMusicFileExtensions = new List<string>
		{
			"mp3"
		};

		private List<string> defaultLinkStreams = new List<string>
		{
			""
		};

		private List<string> defaultStreamNames = new List<string>
		{
			""
		};

		public string MusicDefaultDirectoryPath
		{
			get
			{
				return Game.Saves.BaseGameDataDirectory + "/Music";
			}
		}

		public string StreamsFilePath
		{
			get
			{
				return Game.Saves.BaseGameDataDirectory + "/RadioStreamsPaths.txt";
			}
		}

		public string StreamsDirectoryPath
		{
			get
			{
				return Game.Saves.BaseGameDataDirectory;
			}
		}

		public List<string> AllowedMusicFileExtensions
		{
			get
			{
				return allowedMusicFileExtensions;
			}
		}

		public List<string> DefaultStreamsPaths
		{
			get
			{
				return defaultLinkStreams;
			}
		}

		public List<string> DefaultStreamNames
		{
			get
			{
				return defaultStreamNames;
			}
		}

		public List<string> StreamsPaths { get; private set; }

		public List<string> StreamsNames { get; private set; }

		public string CurrentMusicDirectoryPath
		{
			get
			{
				if (!HasOwnMusicDirectoryPath)
				{
					return MusicDefaultDirectoryPath;
				}

				return OwnMusicDirectoryPath;
			}
		}

		public bool HasOwnMusicDirectoryPath
		{
			get
			{
				return PlayerPrefs.HasKey("OwnMusicPath");
			}
		}

		public string OwnMusicDirectoryPath
		{
			get
			{
				// The nested Get calls supply a fallback from Constants.DefaultSettings, which is
				// itself given the default Music folder with backslashes turned into '/'.
				return GlobalConfig.Get("other", "ownMusicPath", Constants.DefaultSettings.Get("other", "ownMusicPath", MusicDefaultDirectoryPath.Replace('\\', '/')));
			}

			private set
			{
				// The path is stored with '/' separators. A null value throws at Replace.
				GlobalConfig.Set("other", "ownMusicPath", value.Replace('\\', '/'));
			}
		}

		public bool HasOwnMusicLastSelectedSong
		{
			get
			{
				return PlayerPrefs.HasKey("OwnMusicLastSelectedSong");
			}
		}

		public int OwnMusicLastSelectedSongIndex
		{
			get
			{
				// GetInt returns 0 when the key is missing, so use HasOwnMusicLastSelectedSong to
				// tell that case apart from a saved index of 0.
				return PlayerPrefs.GetInt("OwnMusicLastSelectedSong");
			}
			set
			{
				PlayerPrefs.SetInt("OwnMusicLastSelectedSong", value);
			}
		}

		public RadioSettings()
		{
			LoadStreamsFromFile();
		}

		public void ChangeMusicDirectoryPath(string musicDirectoryPath)
		{
			OwnMusicDirectoryPath = musicDirectoryPath;
			if (OwnMusicDirectoryPathChanged != null)
			{
				OwnMusicDirectoryPathChanged();
			}
		}

		public void ChangeStreams(string[] streamsPaths, string[] streamsNames)
		{
			// SaveStreamsToFile reads names by the count of paths. If there are fewer names, it
			// throws before the try and the event is not raised. Extra names are written nowhere.
			StreamsPaths = new List<string>(streamsPaths);
			StreamsNames = new List<string>(streamsNames);
			SaveStreamsToFile();
			if (StreamsChanged != null)
			{
				StreamsChanged();
			}
		}

		private void SaveStreamsToFile()
		{
			TryCreateStreamsFile();
			string[] lines = new string[StreamsPaths.Count];
			for (int i = 0; i < StreamsPaths.Count; i++)
			{
				// Each line has the form path;name, for example "radio1;Jazz".
				lines[i] = string.Format("{0}{1}{2}", StreamsPaths[i], ';', StreamsNames[i]);
			}

			try
			{
				// The whole file is overwritten. A failure is only logged, and the in-memory lists
				// keep the new values.
				File.WriteAllLines(StreamsFilePath, lines);
			}
			catch (IOException ex)
			{
				Debug.LogErrorFormat("Error saving to {0}. Message = {1}", StreamsFilePath, ex.Message);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}

		private void LoadStreamsFromFile()
		{
			TryCreateStreamsFile();
			string[] lines;
			try
			{
				lines = File.ReadAllLines(StreamsFilePath);
			}
			catch (IOException ex)
			{
				Debug.LogErrorFormat("Error reading from {0}. Message = {1}", StreamsFilePath, ex.Message);
				// A read failure leaves both lists empty instead of throwing out of the
				// constructor.
				lines = new string[0];
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
				lines = new string[0];
			}

			StreamsPaths = new List<string>();
			StreamsNames = new List<string>();
			foreach (string line in lines)
			{
				// A line without ';' throws at fields[1]; the catch logs it and skips only that
				// line.
				string[] fields = line.Split(new char[] { ';' });
				try
				{
					string streamPath = fields[0];
					// "a;b;c" keeps a and b and ignores c. "a;" gets the name "no name". ";Jazz"
					// is skipped because its path is empty.
					string streamName = !string.IsNullOrEmpty(fields[1]) ? fields[1] : "no name";
					if (!string.IsNullOrEmpty(streamPath))
					{
						StreamsPaths.Add(streamPath);
						StreamsNames.Add(streamName);
					}
				}
				catch (Exception exception)
				{
					Debug.LogError(exception);
				}
			}
		}

		private void TryCreateStreamsFile()
		{
			if (!Directory.Exists(StreamsDirectoryPath))
			{
				Directory.CreateDirectory(StreamsDirectoryPath);
			}

			if (!File.Exists(StreamsFilePath))
			{
				// Creating and at once disposing the writer leaves an empty file, so the first
				// read finds a file to open.
				using (File.CreateText(StreamsFilePath))
				{
				}
			}
		}
	}
}
