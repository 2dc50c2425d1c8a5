using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's text table. It is read from the Resources text asset "Localization": a ';'-separated
/// table whose first row is "KEY;English;German;..." (one column per language, as
/// LocalizationMerger writes it) and whose other rows are "key;text;text;...". A value holding ';'
/// or '"' is quoted with inner quotes doubled, and a new line is written as \n. A language file
/// that LanguageManager downloaded ("key;text" lines after a "KEY:" header) replaces that
/// language's column. An unknown key gives the key itself.
/// </summary>
public static partial class Localization
{
	private const string RESOURCE_PATH = "Localization";
	private const string DEFAULT_LANGUAGE = "English";
	private const string LANGUAGE_PREFS_KEY = "Language";

	public static readonly string[] asianLanguages = new string[] { "Chinese", "Korean", "Japanese" };

	/// <summary>
	/// Raised with the new language's name after the language has changed.
	/// </summary>
	public static event Action<string> OnLanguageChange;

	private static Dictionary<string, string[]> baseDictionary;
	private static Dictionary<string, string[]> dictionary;
	private static List<string> languages;
	private static string currentLanguage;
	private static int currentColumn = -1;

	/// <summary>
	/// Keys of texts that code addresses by name.
	/// </summary>
	public static class Key
	{
		public const string shelter_requirementLabel_recipe = "shelter_requirementLabel_recipe";
		public const string shelter_requirementLabel_product = "shelter_requirementLabel_product";
		public const string shelter_requirementLabel_vegetarian = "shelter_requirementLabel_vegetarian";
		public const string shelter_requirementLabel_radiationMin = "shelter_requirementLabel_radiationMin";
		public const string shelter_requirementLabel_radiationMax = "shelter_requirementLabel_radiationMax";
	}

	/// <summary>
	/// The table as shipped with the game: key to texts, one per language column.
	/// </summary>
	public static Dictionary<string, string[]> BaseDictionary
	{
		get
		{
			EnsureLoaded();
			return baseDictionary;
		}
	}

	/// <summary>
	/// The table in use: the shipped one with the downloaded language files laid over it.
	/// </summary>
	public static Dictionary<string, string[]> Dictionary
	{
		get
		{
			EnsureLoaded();
			return dictionary;
		}
	}

	/// <summary>
	/// The current language's name (e.g. "English", "Polish"). It starts as the one saved in the
	/// player prefs, else the system language, else English. Setting another one switches the
	/// texts, saves it and raises OnLanguageChange.
	/// </summary>
	public static string language
	{
		get
		{
			if (currentLanguage == null)
			{
				string saved = PlayerPrefs.GetString(LANGUAGE_PREFS_KEY, Application.systemLanguage.ToString());
				SelectLanguage(saved);
			}
			return currentLanguage;
		}
		set
		{
			if (string.IsNullOrEmpty(value) || value == currentLanguage)
			{
				return;
			}
			SelectLanguage(value);
			PlayerPrefs.SetString(LANGUAGE_PREFS_KEY, currentLanguage);
			OnLanguageChange?.Invoke(currentLanguage);
		}
	}

	/// <summary>
	/// The text of the key in the current language; a key with no text there falls back to the
	/// first column, and an unknown key gives the key itself.
	/// </summary>
	public static string Get(string key)
	{
		if (key == null)
		{
			return null;
		}
		string current = language;
		if (dictionary.TryGetValue(key, out string[] values))
		{
			if (currentColumn >= 0 && currentColumn < values.Length && !string.IsNullOrEmpty(values[currentColumn]))
			{
				return values[currentColumn];
			}
			if (values.Length > 0 && !string.IsNullOrEmpty(values[0]))
			{
				return values[0];
			}
		}
		return key;
	}

	/// <summary>
	/// The text of the key with {0}, {1}... filled from the arguments.
	/// </summary>
	public static string Format(string key, params object[] args)
	{
		string text = Get(key);
		try
		{
			return string.Format(text, args);
		}
		catch (FormatException)
		{
			return text;
		}
	}

	public static bool Exists(string key)
	{
		return key != null && Dictionary.ContainsKey(key);
	}

	private static void EnsureLoaded()
	{
		if (baseDictionary != null)
		{
			return;
		}
		baseDictionary = new Dictionary<string, string[]>();
		languages = new List<string>();
		TextAsset asset = Resources.Load<TextAsset>(RESOURCE_PATH);
		if (asset != null)
		{
			ReadTable(asset.text, baseDictionary, languages);
		}
		else
		{
			Debug.LogError("Localization table not found in Resources: " + RESOURCE_PATH);
		}
		if (languages.Count == 0)
		{
			languages.Add(DEFAULT_LANGUAGE);
		}
		dictionary = new Dictionary<string, string[]>();
		foreach (KeyValuePair<string, string[]> pair in baseDictionary)
		{
			dictionary[pair.Key] = (string[])pair.Value.Clone();
		}
	}

	private static void SelectLanguage(string name)
	{
		EnsureLoaded();
		int column = IndexOfLanguage(name);
		if (column < 0)
		{
			// A language the table does not know is kept when a downloaded file brings its texts,
			// else the first language of the table is used.
			if (LoadDownloadedLanguage(name, languages.Count))
			{
				languages.Add(name);
				column = languages.Count - 1;
			}
			else
			{
				name = languages[0];
				column = 0;
			}
		}
		else
		{
			LoadDownloadedLanguage(languages[column], column);
			name = languages[column];
		}
		currentLanguage = name;
		currentColumn = column;
	}

	private static int IndexOfLanguage(string name)
	{
		for (int i = 0; i < languages.Count; i++)
		{
			if (string.Equals(languages[i], name, StringComparison.OrdinalIgnoreCase))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Lays the language file that LanguageManager.UpdateLanguage cached over the column.
	/// </summary>
	private static bool LoadDownloadedLanguage(string name, int column)
	{
		string lang = name.ToLower();
		string path = Path.Combine(Application.persistentDataPath, LanleTix.Extensions.MD5(lang));
		if (!LanguageManager.CachedLanguageFileStatus(lang, path))
		{
			return false;
		}
		string[] lines = File.ReadAllText(path).Split('\n');
		bool any = false;
		for (int i = 1; i < lines.Length; i++)
		{
			List<string> cells = SplitLine(lines[i].TrimEnd('\r'));
			if (cells.Count < 2 || string.IsNullOrEmpty(cells[0]))
			{
				continue;
			}
			if (!dictionary.TryGetValue(cells[0], out string[] values))
			{
				values = new string[languages.Count];
				dictionary[cells[0]] = values;
			}
			if (values.Length <= column)
			{
				Array.Resize(ref values, column + 1);
				dictionary[cells[0]] = values;
			}
			values[column] = cells[1];
			any = true;
		}
		return any;
	}

	private static void ReadTable(string text, Dictionary<string, string[]> table, List<string> columns)
	{
		string[] lines = text.Split('\n');
		bool header = true;
		foreach (string rawLine in lines)
		{
			string line = rawLine.TrimEnd('\r');
			if (line.Length == 0)
			{
				continue;
			}
			List<string> cells = SplitLine(line);
			if (header)
			{
				header = false;
				for (int i = 1; i < cells.Count; i++)
				{
					columns.Add(cells[i]);
				}
				continue;
			}
			if (string.IsNullOrEmpty(cells[0]) || table.ContainsKey(cells[0]))
			{
				continue;
			}
			string[] values = new string[columns.Count];
			for (int i = 1; i < cells.Count && i - 1 < values.Length; i++)
			{
				values[i - 1] = cells[i];
			}
			table.Add(cells[0], values);
		}
	}

	/// <summary>
	/// Splits one row at ';'. A cell in quotes may hold ';' and doubled quotes; \n becomes a new
	/// line.
	/// </summary>
	private static List<string> SplitLine(string line)
	{
		List<string> cells = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			char c = line[i];
			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < line.Length && line[i + 1] == '"')
					{
						cell.Append('"');
						i++;
					}
					else
					{
						quoted = false;
					}
				}
				else
				{
					cell.Append(c);
				}
			}
			else if (c == '"' && cell.Length == 0)
			{
				quoted = true;
			}
			else if (c == ';')
			{
				cells.Add(cell.ToString().Replace("\\n", "\n"));
				cell.Clear();
			}
			else
			{
				cell.Append(c);
			}
		}
		cells.Add(cell.ToString().Replace("\\n", "\n"));
		return cells;
	}
}
