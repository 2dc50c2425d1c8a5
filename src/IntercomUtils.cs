/*
 * Picks intercom lines from localization. An ID such as boss becomes intercom_boss, and its
 * numbered variants (intercom_boss_1, intercom_boss_2 and so on) are looked up, with one chosen at
 * random. The variant lists and their counts are cached per prefix in static dictionaries.
 * GetIntercomText returns the localized variant, formatting localized elements into it for
 * IntercomAdvancedString. With no variants it falls back to localizing the ID itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LanleTix;

public class IntercomAdvancedString
{
    public string textId;
    public string[] elements;
    /// <summary>
    /// Recomputed on every read, so each access may pick a different variant.
    /// </summary>
    public string calculatedString => IntercomUtils.GetIntercomText(this);

    public IntercomAdvancedString(string textId, params string[] elements)
    {
        this.textId = textId;
        this.elements = elements;
    }
}

public static class IntercomUtils
{
    private static Dictionary<string, IEnumerable<string>> intercomEntriesCache;

    private static Dictionary<string, int> intercomEntriesCount;

    public static bool GetRandomizedLocalizationKey(string textId, out string result)
    {
        var intercomEntryPrefix = "";

        // The prefix is added only when intercom_ appears nowhere in the ID. Variants must then
        // match the prefix followed by digits only, ignoring case.
        if (!textId.Contains("intercom_"))
        {
            textId = "intercom_" + textId;
        }

        intercomEntryPrefix = textId + "_";

        if (intercomEntriesCache == null)
        {
            intercomEntriesCache = new Dictionary<string, IEnumerable<string>>();
            intercomEntriesCount = new Dictionary<string, int>();
        }

        IEnumerable<string> keys;

        if (!intercomEntriesCache.TryGetValue(intercomEntryPrefix, out keys))
        {
            Regex rgx = new Regex($"^{intercomEntryPrefix}\\d+$", RegexOptions.IgnoreCase);
            // The cached value is a deferred LINQ query, so it runs again over the dictionary's
            // keys whenever it is enumerated. The count is taken once, here.
            intercomEntriesCache.Add(intercomEntryPrefix, Localization.BaseDictionary.Keys.Where(k => rgx.Match(k).Success));

            keys = intercomEntriesCache[intercomEntryPrefix];

            intercomEntriesCount.Add(intercomEntryPrefix, keys.Count());
        }

        if (intercomEntriesCount[intercomEntryPrefix] > 0)
        {
            result = keys.RandomElement();
            return true;
        }

        // With no variants, result holds the already localized text, and false tells callers not
        // to localize it again.
        result = Localization.Get(textId);
        return false;
    }

    public static string GetIntercomText(string textId)
    {
        var result = "";
        if (GetRandomizedLocalizationKey(textId, out result))
        {
            return Localization.Get(result);
        }
        return result;
    }

    public static string GetIntercomText(IntercomAdvancedString data)
    {
        var result = "";
        if (GetRandomizedLocalizationKey(data.textId, out result))
        {
            var localization = Localization.Get(result);
            // Overwrites data.elements with their localized texts, which string.Format then puts
            // into the {0}, {1} slots.
            data.elements = LocalizeElements(data.elements);
            return string.Format(localization, data.elements);
        }
        return result;
    }

    private static string[] LocalizeElements(string[] elements)
    {
        for (int i = 0; i < elements.Length; i++)
        {
            elements[i] = Localization.Get(elements[i]);
        }
        return elements;
    }
}
