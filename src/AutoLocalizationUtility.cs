/*
 * Builds the text for a UI element from a localization key. UpdateText looks up the key, wraps the
 * result with the prefix and suffix, applies the chosen casing and passes the result to whatever
 * delegate is in TextSetter. Setting StringID, TextPrefix or TextSuffix runs UpdateText at once,
 * so assign TextSetter first if that first update should reach the UI. UpdateFont passes the
 * current language to the font and font-size delegates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AutoLocalizationUtility 
{
    string stringID;
    string prefix = "";
    string suffix = "";

    public string StringID
    {
        get => stringID;
        set { stringID = value; UpdateText(); }
    }

    public string TextPrefix
    {
        get => prefix;
        set { prefix = value; UpdateText(); }
    }

    public string TextSuffix
    {
        get => suffix;
        set { suffix = value; UpdateText(); }
    }

    /// <summary>
    /// Changing the casing does not refresh the text. It takes effect on the next UpdateText call.
    /// </summary>
    public CaseType CustomCasing { get; set; }

    public Action<string> TextSetter;
    public Action<string> FontSetter;
    public Action<string> FontSizeSetter;

    public void UpdateText()
    {
        string text = Translate(stringID, TextPrefix, TextSuffix);
        text = SetTextCasing(text, CustomCasing);
        TextSetter?.Invoke(text);
    }

    /// <summary>
    /// Prefix and suffix must not be null, because their Length is read. An empty string leaves the
    /// translated text as it is.
    /// </summary>
    public static string Translate(string locId, string prefix, string suffix)
    {
        var text = Localization.Get(locId);

        if (prefix.Length > 0)
        {
            text = prefix + text;
        }

        if (suffix.Length > 0)
        {
            text += suffix;
        }

        return text;
    }

    /// <summary>
    /// Returns the literal "FORMAT ERROR" instead of throwing when the pattern and arguments don't
    /// fit, for example "{1}" with only one argument.
    /// </summary>
    public static string Format(string text, params object[] formatParams)
    {
        try
        {
            string formatted = string.Format(text, formatParams);

            return formatted;
        }
        catch (FormatException)
        {
            return "FORMAT ERROR";
        }
    }

    public static string SetTextCasing(string text, CaseType casing)
    {
        switch (casing)
        {
            case CaseType.Upper:
                return text.ToUpper();

            case CaseType.Lower:
                return text.ToLower();

            default:
                return text;
        }
    }
    public void UpdateFont()
    {
        FontSetter?.Invoke(Localization.language);
        FontSizeSetter?.Invoke(Localization.language);
    }
}
