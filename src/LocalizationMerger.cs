/*
 * Editor context-menu tools merge semicolon-separated localization text assets into a serialized
 * LocKeysDictionary, fill gaps, sort, and print parts of it. Row 0 of the list is a "KEY" header
 * holding language names, and its positions give the column index of each language, so
 * FillLanguages, ResetLocalization or ReloadFromLocalziationFile must create it before merging.
 * LocKeysDictionary keeps the list as the serialized data and rebuilds a key-to-values dictionary
 * from it. TMPPack sets a TextMeshPro label's font and localized text once the font manager has
 * loaded the current language, and reloads on language change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using LanleTix;

public class LocalizationMerger : MonoBehaviour
{
    [SerializeField] private int editorViewRange = 40;

    [Header("Merge Params")]
    [SerializeField] private string recourceLocalizationDirectory;
    [SerializeField] private TextAsset targetLocalizationFile;
    [SerializeField] private TextAsset[] LocalizationFiles;
    [SerializeField] private int printRangeMin;
    [SerializeField] private int printRangeMax;

    /// <summary>
    /// Keys listed here are skipped by LoadLocalizations.
    /// </summary>
    [SerializeField] private string[] ignoreIDs;
    /// <summary>
    /// These are regex patterns joined into one alternation; a key column that matches is treated
    /// as several keys separated by '='.
    /// </summary>
    [SerializeField] private string[] localizationMistakes;

    [Header("Localization Dictionary")]
    public LocKeysDictionary LocKeysDictionary;

    /// <summary>
    /// It is used with a split count of 2, so only the first ';' separates key from text: "id;a;b"
    /// gives "id" and "a;b".
    /// </summary>
    private char[] separator = new char[] { ';' };
    
    [ContextMenu ("Fill Languages")]
    public void FillLanguages()
    {
        // This order defines the column of each language; LanguageIndex looks up title-cased names
        // in this header row.
        LocKeysDictionary.LocKeys.Insert(0, new LocKeys("KEY", new string[]  {"English", "German", "Russian", "Spanish", "Portuguese", "French", "Polish", "Italian", "Turkish", "Chinese", "Korean", "Japanese"}));
    }
    
    [ContextMenu ("Find Localization Assets")]
    public void FindLocalizationAssets()
    {
        TextAsset[] foundAssets = Resources.LoadAll<TextAsset>(recourceLocalizationDirectory);
        // Of everything under the Resources path, only assets whose name contains "Localization"
        // are kept.
        LocalizationFiles = foundAssets.Where(file => file.name.Contains("Localization")).ToArray();
        Debug.LogFormat("Loaded {0} text assets, {1} localization assets.", foundAssets.Count(), LocalizationFiles.Length);
    }
    
    [ContextMenu ("Load Localizations")]
    public void LoadLocalizations()
    {
        // With no mistake patterns the regex never matches, so every translated line goes down the
        // normal branch.
        string mistakePattern = LocalizationMistakesRegex();
        Regex mistakeRegex = new Regex(mistakePattern.Length > 0 ? mistakePattern : "(?!)"); 
        foreach (TextAsset loc in LocalizationFiles)
        {
            string[] lines = Regex.Split(loc.text, "\0");
            
            // The asset name must contain '_': "Localization_german" gives "german", which
            // LanguageIndex title-cases to match the "German" column.
            string language = loc.name.Split('_')[1];
            int New = 0;
            int newTrans = 0;
            List<string> notTranslated = new List<string>();

            foreach (string rawline in lines)
            {
                string[] line = rawline.Split(separator, 2);
                if ((line.Length != 0) && !string.IsNullOrEmpty(line[0])) // line has no parameters
                {
                    if ((line.Length == 1) || string.IsNullOrEmpty(line[1])) // not translated
                    {
                        if (line[0].Length > 0 && !ignoreIDs.Contains(line[0]))
                        {
                            // A key with no text is only reported, not added to the dictionary.
                            notTranslated.Add(line[0]);
                            line = new []{line[0], ""};
                        }
                    }
                    else if (mistakeRegex.IsMatch(line[0])) // several keys in the line
                    {
                        // A key column such as "yes=ok" gives both keys the same text.
                        string[] keys = line[0].Split('=');
                        foreach (string key in keys)
                        {
                            if (string.IsNullOrEmpty(key) || ignoreIDs.Contains(key)) continue;
                            #region AddingKeyValuePair
                            
                            // AddKeyToLocalization must run first, because
                            // InsertValueToLocalization expects the row to exist.
                            if (AddKeyToLocalization(key)) ++New; // Added new key
                            if (InsertValueToLocalization(key, language, line[1])) ++newTrans; // Added new translation
                            #endregion
                        }
                    }
                    else // normal csv language line
                    {
                        // Only one trailing space is removed.
                        if (line[0][line[0].Length - 1] == ' ') // remove trailing space 
                        {
                            line[0] = line[0].Substring(0, line[0].Length - 1);
                        }

                        if (!ignoreIDs.Contains(line[0]))
                        {
                            if (AddKeyToLocalization(line[0])) ++New;
                            if (InsertValueToLocalization(line[0], language, line[1])) ++newTrans;
                        }
                    }
                }
            }

            // The summary is logged only when the file changed or left something untranslated.
            if ((New != 0) || (newTrans != 0) || (notTranslated.Count != 0))
            {
                Debug.LogFormat("Loaded language {3}. New keys: {0}. New entries: {1}. Not translated: {2}", New, newTrans,
                    notTranslated.Count, loc.name.Split('_')[1].ToTitleCase());
            }

            if (notTranslated.Count != 0)
            {
                string untransIDs = "";
                foreach (string id in notTranslated)
                {
                    // Each id is prefixed with the same separator the lines were split on.
                    untransIDs += '\0' + id;
                }
                Debug.LogFormat("Not translated: {0}", untransIDs);
            }
        }
    }
    [ContextMenu ("Fill Localization With Duplicates")]
    public void FillLocalizationWithDuplicates()
    {
        int filled = 0;
        // The header row gives the column count. Rows sharing a non-empty English text (column 0)
        // lend their translations to each other: if "btn_ok" and "dlg_ok" both read "OK" and only
        // one has German, it is copied over. Column 0 itself is never filled, since an empty
        // English value matches no row.
        for (int i = 0; i < LocKeysDictionary.LocKeys[0].Values.Length; i++) // loop each language
        {
            foreach (LocKeys emptyLK in LocKeysDictionary.LocKeys)
            {
                if (string.IsNullOrEmpty(emptyLK.Values[i]))
                {
                    foreach (LocKeys fillLK in LocKeysDictionary.LocKeys.FindAll(x => !string.IsNullOrEmpty(x.Values[0]) && x.Values[0] == emptyLK.Values[0]))
                    {
                        if (!string.IsNullOrEmpty(fillLK.Values[i]))
                        {
                            emptyLK.Values[i] = fillLK.Values[i];  
                            ++filled;

                            // The first non-empty translation found wins.
                            break;
                        }
                    }  
                }
            }
        }
        Debug.LogFormat("Filled {0} missing translations with duplicates.", filled);
    }
    

    [ContextMenu("Sort Keys")]
    public void SortKeys()
    {
        // The header row is taken out before sorting and put back at index 0, so language columns
        // stay resolvable; keys are ordered with string.CompareTo.
        LocKeys lk = LocKeysDictionary.LocKeys[0];
        LocKeysDictionary.LocKeys.RemoveAt(0);
        LocKeysDictionary.LocKeys.Sort((x, y) => x.Key.CompareTo(y.Key));
        LocKeysDictionary.LocKeys.Insert(0, lk);
        Debug.LogFormat("Sorted dictionary");
    }
    
    [ContextMenu ("Reset Localization")]
    public void ResetLocalization()
    {
        LocKeysDictionary.Clear();
        // Both the dictionary view and the list are replaced, then the header is added back.
        LocKeysDictionary.LocKeys = new List<LocKeys>();
        FillLanguages();
    }

    [ContextMenu("Reload from Target File")]
    public void ReloadFromLocalziationFile()
    {
        ResetLocalization();

        foreach (var pair in Localization.Dictionary)
        {
            // Rows are appended after the header in the dictionary's enumeration order.
            LocKeysDictionary.LocKeys.Add(new LocKeys(pair.Key, pair.Value));
        }
    }
    
    [ContextMenu("Print Localization Part")]
    public void PrintLocalizationPart()
    {
        StringBuilder sb = new StringBuilder();

        // Prints the half-open range [printRangeMin, printRangeMax), cut off at the dictionary's
        // size.
        for (int i = printRangeMin; i < printRangeMax && i < LocKeysDictionary.Count; i++)
        {
            sb.Append(LocLineToString(LocKeysDictionary.ElementAt(i)));
        }
        
        Debug.Log(sb.ToString());
    }

    private string LocalizationMistakesRegex()
    {
        StringBuilder sb = new StringBuilder();
        foreach (string mistake in localizationMistakes)
        {
            // Patterns are appended unescaped: ["a=b", "x=y"] becomes "a=b|x=y" once the trailing
            // '|' is removed.
            sb.Append(mistake);
            sb.Append('|');
        }

        if (sb.Length > 0)
        {
            sb.Remove(sb.Length - 1, 1);
        }
        
        Debug.Log(sb.ToString());
        
        return sb.ToString();
    }

    private string LocToString()
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < LocKeysDictionary.Count; i++)
        {
            KeyValuePair<string, string[]> kvp = LocKeysDictionary.ElementAt(i);
            sb.Append(LocLineToString(kvp));
        }
        
        return sb.ToString();
    }

    /// <summary>
    /// Writes the key and then one ';'-prefixed column per language, so empty values leave adjacent
    /// semicolons. Inside quotes, quotes are doubled, and newlines become the two characters
    /// backslash and n. For example, "k" with ["Hi", "a;b"] gives k;Hi;"a;b" and a newline.
    /// </summary>
    private string LocLineToString(KeyValuePair<string, string[]> kvp)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(kvp.Key);
        for (int i = 0; i < kvp.Value.Length; i++)
        {
            sb.Append(';');
            if (!string.IsNullOrEmpty(kvp.Value[i]))
            {
                if (kvp.Value[i].Contains(';') || kvp.Value[i].Contains('"')) // escape ";" and '"' symbols
                {
                    sb.Append('"');
                    sb.Append(kvp.Value[i].Replace("\"", "\"\"").Replace("\n", "\\n"));
                    sb.Append('"');
                }
                else
                {
                    sb.Append(kvp.Value[i].Replace("\n", "\\n"));
                }
            }
        }
        sb.Append('\n');

        return sb.ToString();
    }
    
    private string LocLineToString(LocKeys kvp)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(kvp.Key);
        for (int i = 0; i < kvp.Values.Length; i++)
        {
            sb.Append(';');
            if (!string.IsNullOrEmpty(kvp.Values[i]))
            {
                if (kvp.Values[i].Contains(';') || kvp.Values[i].Contains('"')) // escape ";" and '"' symbols
                {
                    sb.Append('"');
                    sb.Append(kvp.Values[i].Replace("\0", "\0").Replace("\0", "\0"));
                    sb.Append('"');
                }
                else
                {
                    sb.Append(kvp.Values[i].Replace("\0", "\0"));
                }
            }
        }
        sb.Append('\n');

        return sb.ToString();
    }
    
    private bool AddKeyToLocalization(string key)
    {
        // This is a linear search of the list. A new row gets one null slot per header column.
        if (!LocKeysDictionary.LocKeys.Any(x => x.Key == key))
        {
            LocKeysDictionary.LocKeys.Add(new LocKeys(key, new string[LocKeysDictionary.LocKeys[0].Values.Length]));
            
            return true;
        }

        return false;
    }
    
    private bool InsertValueToLocalization(string id, string language, string value)
    {
        // The header row's language names are never overwritten by a source file's own header
        // line.
        if (id == "KEY")
        {
            return false;
        }

        // First throws if the key is absent, so callers add the key beforehand.
        LocKeys lk = LocKeysDictionary.LocKeys.First(x => x.Key == id);
        // The slot is always overwritten, but it counts as a new translation only when it was
        // empty and the new value is not.
        bool trans = string.IsNullOrEmpty(lk.Values[LanguageIndex(language)]) && !string.IsNullOrEmpty(value);
        lk.Values[LanguageIndex(language)] = value;
            
        return trans;
    }
    
    private int LanguageIndex(string language)
    {
        // Returns -1 when the language is not in the header, and indexing with it then throws.
        return Array.IndexOf(LocKeysDictionary.LocKeys[0].Values, language.ToTitleCase());
    }
}

[Serializable]
public struct LocKeys
{
    [SerializeField] private string[] key;
    /// <summary>
    /// The key is kept as a one-element array, and Key reads and writes element 0.
    /// </summary>
    public string Key { get { return key[0]; } set { key[0] = value; } }

    public string[] Values;

    public LocKeys(string key, string[] values)
    {
        this.key = new string[1] {key};
        Values = values;
    }
}

/// <summary>
/// The locKeys list is the serialized data, and the dictionary is rebuilt from it. When keys
/// repeat, the first row wins in the dictionary while the list keeps them all.
/// </summary>
[Serializable]
public class LocKeysDictionary : Dictionary<string, string[]>, ISerializationCallbackReceiver
{
    [SerializeField]
    private List<LocKeys> locKeys = new List<LocKeys>();

    public List<LocKeys> LocKeys { get { return locKeys; } set { locKeys = value; } }
   
    public void OnAfterDeserialize()
    {
        // After loading, the dictionary is rebuilt only when its size differs from the list's.
        if (locKeys.Count != Count)
            OnBeforeSerialize();
    }

    public void OnBeforeSerialize()
    {
        Clear();

        // A null list is replaced with an empty one before rebuilding.
        if (locKeys == null)
            locKeys = new List<LocKeys>();

        for (int i = 0; i < locKeys.Count; i++)
        {
            if (!ContainsKey(locKeys[i].Key))
                Add(locKeys[i].Key, locKeys[i].Values);
        }
    }
}

[Obsolete("Use only if AutoLocalizedTextMeshProUGUI is not available.")]
public class TMPPack : MonoBehaviour
{
    public FontType FontType;
    public string TextID;

    [UnityEngine.Serialization.FormerlySerializedAs("Latin")]
    public TextMeshProUGUI TargetText;
    public bool AutoReloadLocalization = true;

    private bool reloadOnEnable = false;
    private IEnumerator FontUpdateCoroutine = null;
    
    void Awake()
    {
        // Auto is resolved from the font asset name. "sans" is checked first, so "NotoSans-Bold"
        // becomes SansBold. Names containing "serif" or "merriweather" become Serif or SerifBold,
        // and any other name leaves the type as Auto.
        if (FontType == FontType.Auto)
        {
            if (TargetText.font.name.ToLower().Contains("sans"))
            {
                if (TargetText.font.name.ToLower().Contains("bold"))
                {
                    FontType = FontType.SansBold;
                }
                else
                {
                    FontType = FontType.Sans;
                }
            }
            else if (TargetText.font.name.ToLower().Contains("serif") || TargetText.font.name.ToLower().Contains("merriweather"))
            {
                if (TargetText.font.name.ToLower().Contains("bold"))
                {
                    FontType = FontType.SerifBold;
                }
                else
                {
                    FontType = FontType.Serif;
                }
            }
        }
        
        if (AutoReloadLocalization)
        {
            // The subscription is removed in OnDestroy.
            Localization.OnLanguageChange += Reload;
        }
        ReloadLocalization(Localization.language);
    }

    void OnEnable()
    {
        if (reloadOnEnable)
        {
            reloadOnEnable = false;
            ReloadLocalization(Localization.language);
        }
    }

    void OnDestroy()
    {
        Localization.OnLanguageChange -= Reload;
    }

    // First parameter is needed for Localization.OnLanguageChange.
    private void Reload(string lang)
    {
        // While inactive, the reload is deferred until OnEnable through reloadOnEnable.
        if (gameObject.activeInHierarchy)
        {
            ReloadLocalization(lang);
        }
        else
        {
            reloadOnEnable = true;
        }
    }

    private void ReloadLocalization(string lang)
    {
        // An inactive label is logged with its path and activated, and its text is reloaded on the
        // next frame.
        if (!TargetText.gameObject.activeSelf)
        {
            Debug.LogErrorFormat("Found TMPPack to fix at path: {0}", TargetText.gameObject.GetGameObjectPath());
            TargetText.gameObject.SetActive(true);
            Game.Coroutines.StartWaitForNextFrame(ReloadText);
        }
        else
        {
            ReloadText();
        }
    }

    public void SetTextID(string textID)
    {
        TextID = textID;
        ReloadText();
    }
    
    private void ReloadText()
    {
        // Stopping the pending coroutine ensures only the latest request applies a font and text.
        if (FontUpdateCoroutine != null)
        {
            Game.Coroutines.StopCoroutine(FontUpdateCoroutine);
        }

        // The current Localization.language is used, not the language passed to the reload.
        FontUpdateCoroutine = UpdateFontCoroutine(Localization.language);
        Game.Coroutines.StartCoroutine(FontUpdateCoroutine);
    }
    
    private IEnumerator UpdateFontCoroutine(string language)
    {
        // Waits frame by frame until the font manager reports the language loaded, then sets the
        // font before the text.
        while (!LanleTix.Singleton<GenericFontManager<TMP_FontAsset>>.Me.HasLoadedLanguage(language))
        {
            yield return null;
        }
        
        TargetText.font = LanleTix.Singleton<GenericFontManager<TMP_FontAsset>>.Me.GetCurrentLanguageFont(FontType);
        TargetText.SetText(Localization.Get(TextID));
        
        // Clearing the reference keeps the next ReloadText from stopping an already finished
        // coroutine.
        FontUpdateCoroutine = null;
    }
}
