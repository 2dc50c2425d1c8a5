using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Settings kept as an INI text: [section] lines followed by key=value lines. GlobalConfig is the
/// player's settings file in the persistent data folder; Constants.DefaultSettings holds the
/// shipped defaults that every read falls back to.
/// </summary>
public class INI
{
	private const string GlobalConfigFileName = "settings.ini";

	private static INI globalConfig;

	private readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
	private string filePath;
	private bool dirty;

	public static INI GlobalConfig
	{
		get
		{
			if (globalConfig == null)
			{
				globalConfig = new INI();
				globalConfig.filePath = Path.Combine(Application.persistentDataPath, GlobalConfigFileName);
				if (File.Exists(globalConfig.filePath))
				{
					globalConfig.LoadFromString(File.ReadAllText(globalConfig.filePath));
				}
			}
			return globalConfig;
		}
	}

	/// <summary>
	/// Writes pending changes of the global settings and drops them, so the next use reads the file again.
	/// </summary>
	public static void DeInitGlobal()
	{
		if (globalConfig != null)
		{
			globalConfig.Save(false);
			globalConfig = null;
		}
	}

	public void LoadFromString(string text)
	{
		sections.Clear();
		string section = string.Empty;
		using (StringReader reader = new StringReader(text ?? string.Empty))
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line[0] == ';' || line[0] == '#')
				{
					continue;
				}
				if (line[0] == '[' && line[line.Length - 1] == ']')
				{
					section = line.Substring(1, line.Length - 2).Trim();
					continue;
				}
				int equals = line.IndexOf('=');
				if (equals > 0)
				{
					SetValue(section, line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
				}
			}
		}
		dirty = false;
	}

	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();
		foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
		{
			builder.Append('[').Append(section.Key).Append(']').AppendLine();
			foreach (KeyValuePair<string, string> entry in section.Value)
			{
				builder.Append(entry.Key).Append('=').Append(entry.Value).AppendLine();
			}
			builder.AppendLine();
		}
		return builder.ToString();
	}

	/// <summary>
	/// Writes the settings to their file when they changed since the last save, or always when forced.
	/// Settings read from a string only have no file and are kept in memory.
	/// </summary>
	public void Save(bool force)
	{
		if (filePath == null || (!dirty && !force))
		{
			return;
		}
		string directory = Path.GetDirectoryName(filePath);
		if (!string.IsNullOrEmpty(directory))
		{
			Directory.CreateDirectory(directory);
		}
		File.WriteAllText(filePath, ToString());
		dirty = false;
	}

	public bool HasKey(string section, string key)
	{
		Dictionary<string, string> values;
		return sections.TryGetValue(section ?? string.Empty, out values) && values.ContainsKey(key);
	}

	public string Get(string section, string key, string defaultValue)
	{
		Dictionary<string, string> values;
		string value;
		if (sections.TryGetValue(section ?? string.Empty, out values) && values.TryGetValue(key, out value))
		{
			return value;
		}
		return defaultValue;
	}

	public int GetInt(string section, string key, int defaultValue)
	{
		int value;
		return int.TryParse(Get(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public float GetFloat(string section, string key, float defaultValue)
	{
		float value;
		return float.TryParse(Get(section, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public bool GetBool(string section, string key, bool defaultValue)
	{
		string text = Get(section, key, null);
		if (text == null)
		{
			return defaultValue;
		}
		bool value;
		if (bool.TryParse(text, out value))
		{
			return value;
		}
		int number;
		return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number != 0 : defaultValue;
	}

	public void Set(string section, string key, string value)
	{
		if (Get(section, key, null) != value)
		{
			SetValue(section, key, value ?? string.Empty);
			dirty = true;
		}
	}

	public void SetInt(string section, string key, int value)
	{
		Set(section, key, value.ToString(CultureInfo.InvariantCulture));
	}

	public void SetFloat(string section, string key, float value)
	{
		Set(section, key, value.ToString("R", CultureInfo.InvariantCulture));
	}

	public void SetBool(string section, string key, bool value)
	{
		Set(section, key, value ? "1" : "0");
	}

	/// <summary>
	/// Takes one value from another INI; a key the source does not hold is removed here too.
	/// </summary>
	public void CopyFrom(INI source, string section, string key)
	{
		string value = source != null ? source.Get(section, key, null) : null;
		if (value != null)
		{
			Set(section, key, value);
			return;
		}
		Dictionary<string, string> values;
		if (sections.TryGetValue(section ?? string.Empty, out values) && values.Remove(key))
		{
			dirty = true;
		}
	}

	private void SetValue(string section, string key, string value)
	{
		Dictionary<string, string> values;
		if (!sections.TryGetValue(section ?? string.Empty, out values))
		{
			values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			sections[section ?? string.Empty] = values;
		}
		values[key] = value;
	}
}
