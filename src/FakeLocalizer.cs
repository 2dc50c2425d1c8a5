/*
 * Produces pseudo-translated lines: the text after a semicolon is prefixed with padding drawn from
 * a chosen language's sample characters. This makes the line longer and adds that language's
 * characters to it. A scene instance is found lazily through Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public class FakeLocalizer : MonoBehaviour
{
    private static FakeLocalizer instance;

    public static FakeLocalizer Instance
    {
        get
        {
            // Searched again on every access until an instance is found.
            if (instance == null)
            {
                instance = FindObjectOfType<FakeLocalizer>();
            }

            return instance;
        }
    }

    [SerializeField] private bool CreateFake;
    public TextAsset localizationFile;
    public bool UseFakeLocalization;

    /// <summary>
    /// Keys are LanguageTranslation objects, which compare by reference, so a lookup must pass one
    /// of these same instances.
    /// </summary>
    private Dictionary<LanguageTranslation, string> languages = new Dictionary<LanguageTranslation, string>()
    {
        { new LanguageTranslation("French", "Français"), "àâæéèêëîïôœùûüçÀÂÆÉÈÊËÎÏÔŒÙÛÜÇ" },
        { new LanguageTranslation("German", "Deutsch"), "ÄÖÜẞäöüß‚„" },
        { new LanguageTranslation("Italian", "Italiano"), "àéèìòùÀÉÈÌÒÙªº" },
        { new LanguageTranslation("Polish", "Polski"), "ąćęłńóśżźĄĆĘŁŃÓŚŻŹ‚„" },
        { new LanguageTranslation("Portuguese", "Português"), "àáâãçéêíóôõúüÀÁÂÃÇÉÊÍÓÔÕÚÜ" },
        { new LanguageTranslation("Russian", "Русский"), "абвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ" },
        { new LanguageTranslation("Spanish", "Español"), "áéíóúüñÁÉÍÓÚÜÑ¿¡ªº" },
        { new LanguageTranslation("Chinese", "简体中文"), "做个好测试者" },
        { new LanguageTranslation("Japanese", "日本語"), "良いテスターになるように" },
        { new LanguageTranslation("Korean", "한국어"), "좋은 시험자가되다" },
    };

    private string CreateFakeTranslation(string line, LanguageTranslation lt)
    {
        // Only the segment after the first semicolon is used; for "key;Hello" the result is a
        // semicolon, one sample character, an underscore and Hello.
        var split = Regex.Split(line, ";");
        // With no semicolon, a line longer than one character yields a lone semicolon and anything
        // shorter yields an empty string.
        if (split.Length == 1)
        {
            if (split[0].Length > 1)
            {
                return ";";
            }

            return "";
        }

        var length = split[1].Length;
        var addLength = AdditionalCharacters(length);
        StringBuilder sb = new StringBuilder();
        
        sb.Append(";");
        
        // addLength also counts the leading semicolon: Hello has 5 characters, which gives 2, so
        // one sample character is added, taken at index 1 because the index follows sb.Length.
        while (sb.Length < addLength)
        {
            sb.Append(languages[lt][sb.Length % languages[lt].Length]);
        }

        if (sb.Length > 0)
        {
            sb.Append("_");
        }
        
        // For these three languages only the padding is kept and the source text is dropped.
        if (lt.Common != "Chinese" && lt.Common != "Japanese" && lt.Common != "Korean")
        {
            sb.Append(split[1]);
        }

        return sb.ToString();
    }
    
    private int AdditionalCharacters(int length)
    {
        var preVal = 0;
        // For example, 10 characters add 5, 15 add 6 and 30 add 9; empty text adds none.
        if (length > 0 && length <= 10) preVal = (int)(length * 0.5f);
        else if (length > 10 && length <= 20) preVal = (int)(length * 0.4f);
        else if (length > 20) preVal = (int)(length * 0.3f);
        return preVal;
    }
}
