// Stand-in for the Unity engine: PlayerPrefs keeps its values in memory and in PlayerPrefs.json under
// Application.persistentDataPath (written by Save, on Application.Quit and when the process exits).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error)
		{
		}
	}

	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private static string loadedFrom;
		private static bool dirty;
		private static bool hooked;

		private static string FilePath
		{
			get
			{
				return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			}
		}

		/// <summary>
		/// Loads on first use and again whenever Application.persistentDataPath changes: unsaved
		/// values are first written to the old file, then all values are dropped and read from the
		/// new file. Unity does not keep PlayerPrefs in a file under persistentDataPath, so it has
		/// no such reload.
		/// </summary>
		private static void Ensure()
		{
			string path = FilePath;
			if (loadedFrom == path)
			{
				return;
			}
			if (loadedFrom != null && dirty)
			{
				WriteTo(loadedFrom);
			}
			loadedFrom = path;
			dirty = false;
			values.Clear();
			if (!hooked)
			{
				hooked = true;
				AppDomain.CurrentDomain.ProcessExit += (s, e) => Save();
				Application.quitting += Save;
			}
			if (!File.Exists(path))
			{
				return;
			}
			try
			{
				JObject jo = JObject.Parse(File.ReadAllText(path));
				foreach (JProperty p in jo.Properties())
				{
					switch (p.Value.Type)
					{
						case JTokenType.Integer:
							values[p.Name] = (int)p.Value;
							break;
						case JTokenType.Float:
							values[p.Name] = (float)p.Value;
							break;
						case JTokenType.String:
							values[p.Name] = (string)p.Value;
							break;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs could not be read: " + e.Message);
			}
		}

		private static void WriteTo(string path)
		{
			JObject jo = new JObject();
			foreach (KeyValuePair<string, object> pair in values)
			{
				if (pair.Value is float f)
				{
					// always written with a decimal point so it reads back as a float
					jo[pair.Key] = new JRaw(((double)f).ToString("0.0########", System.Globalization.CultureInfo.InvariantCulture));
				}
				else
				{
					jo[pair.Key] = JToken.FromObject(pair.Value);
				}
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, jo.ToString(Formatting.Indented));
		}

		private static void Set(string key, object value)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			Ensure();
			values[key] = value;
			dirty = true;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			Ensure();
			object v;
			return key != null && values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			Ensure();
			object v;
			return key != null && values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			Ensure();
			object v;
			return key != null && values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
		}

		public static bool HasKey(string key)
		{
			Ensure();
			return key != null && values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Ensure();
			if (key != null && values.Remove(key))
			{
				dirty = true;
			}
		}

		public static void DeleteAll()
		{
			Ensure();
			values.Clear();
			dirty = true;
		}

		public static void Save()
		{
			if (loadedFrom == null || !dirty)
			{
				return;
			}
			try
			{
				WriteTo(loadedFrom);
				dirty = false;
			}
			catch (Exception e)
			{
				Debug.LogWarning("PlayerPrefs could not be saved: " + e.Message);
			}
		}
	}
}
