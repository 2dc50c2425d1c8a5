using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class FontCheck : MonoBehaviour
{
    /* fields */

    public Transform objectToCheck;
    public TextType textType;

    public bool RunCheck;
    public bool RunCheckForSelectedObject;
    public bool PrintNotSetFonts;
    public bool CheckGlobalFonts;

    public bool AutoSetGlobalFonts;
    public bool AutoSetGlobalFontsForSelected;

    /* MonoBehaviour */

    void Update()
    {
        if (RunCheck)
        {
            RunCheck = false;
            DoRunCheck();
        }

        if (RunCheckForSelectedObject)
        {
            RunCheckForSelectedObject = false;
            DoRunCheckOnSelected();
        }

        if (AutoSetGlobalFonts)
        {
            AutoSetGlobalFonts = false;
            AutoSetFonts();
        }

        if (AutoSetGlobalFontsForSelected)
        {
            AutoSetGlobalFontsForSelected = false;
            AutoSetFonts(true);
        }

        if (PrintNotSetFonts)
        {
            PrintNotSetFonts = false;
            PrintAutoLocalizedPaths();
        }

        if (CheckGlobalFonts)
        {
            CheckGlobalFonts = false;
            DoCheckGlobalFonts();
        }
    }

    /* privates */

    void DoRunCheck()
    {
        var res = new Dictionary<string, int>();

        Text[] toCheck;

        if (textType != TextType.Unity_Text)
            toCheck = Resources.FindObjectsOfTypeAll<AutoLocalizedText>();
        else
            toCheck = Resources.FindObjectsOfTypeAll<Text>();

        foreach (var textComp in toCheck)
        {
            if (textType == TextType.Unity_Text && textComp is AutoLocalizedText)
                continue;

            if (!res.ContainsKey(textComp.font.name))
                res.Add(textComp.font.name, 1);
            else
                ++res[textComp.font.name];
        }

        var toLog = "";

        foreach (var pair in res)
        {
            toLog += pair.Key + ": " + pair.Value + "\n";
        }

        Debug.Log(toLog);

    }

    void DoRunCheckOnSelected()
    {
        if (objectToCheck == null)
            return;

        var res = new Dictionary<string, int>();

        Text[] toCheck;

        if (textType != TextType.Unity_Text)
            toCheck = objectToCheck.GetComponentsInChildren<AutoLocalizedText>(true);
        else
            toCheck = objectToCheck.GetComponentsInChildren<Text>(true);

        foreach (var textComp in toCheck)
        {
            if (textType == TextType.Unity_Text && textComp is AutoLocalizedText)
                continue;

            if (!res.ContainsKey(textComp.font.name))
                res.Add(textComp.font.name, 1);
            else
                ++res[textComp.font.name];

            print(textComp.name + ": " + textComp.text);
        }

        var toLog = "";

        foreach (var pair in res)
        {
            toLog += pair.Key + ": " + pair.Value + "\n";
        }

        Debug.Log(toLog);
    }

    void DoCheckGlobalFonts()
    {
        var res = new Dictionary<FontType, int>();

        var toCheck = Resources.FindObjectsOfTypeAll<AutoLocalizedText>();

        foreach (var textComp in toCheck)
        {
            if (!res.ContainsKey(textComp.GlobalFontType))
                res.Add(textComp.GlobalFontType, 1);
            else
                ++res[textComp.GlobalFontType];

            if (textComp.GlobalFontType == FontType.None)
                Debug.Log(textComp.gameObject.GetGameObjectPath());
        }

        var toLog = "";

        foreach (var pair in res)
        {
            toLog += pair.Key + ": " + pair.Value + "\n";
        }

        Debug.Log(toLog);
    }

    void PrintAutoLocalizedPaths()
    {
        var toCheck = Resources.FindObjectsOfTypeAll<AutoLocalizedText>();

        foreach (var textComp in toCheck)
        {
            if (textComp.GlobalFontType == FontType.None)
                print(textComp.gameObject.GetGameObjectPath());
        }
    }

    void AutoSetFonts(bool forSelected = false)
    {
        if (forSelected && objectToCheck == null)
            return;

        var toCheck = forSelected ? objectToCheck.GetComponentsInChildren<AutoLocalizedText>(true) : Resources.FindObjectsOfTypeAll<AutoLocalizedText>();

        foreach(var textComp in toCheck)
        {
            switch (textComp.font.name)
            {
                case "NotoSans-Regular":
                    textComp.GlobalFontType = FontType.Sans;
                    continue;

                case "NotoSans-Bold":
                    textComp.GlobalFontType = FontType.SansBold;
                    continue;

                case "NotoSans-SemiBold":
                    textComp.GlobalFontType = FontType.SansSemiBold;
                    continue;

                case "NotoSans-SemiBoldItalic":
                    textComp.GlobalFontType = FontType.SansSemiBoldItalic;
                    continue;

                case "NotoSans-BoldItalic":
                    textComp.GlobalFontType = FontType.SansBoldItalic;
                    continue;

                case "NotoSans-Italic":
                    textComp.GlobalFontType = FontType.SansItalic;
                    continue;

                case "NotoSans-Black":
                    textComp.GlobalFontType = FontType.SansSuperBold;
                    continue;

                case "NotoSans-BlackItalic":
                    textComp.GlobalFontType = FontType.SansSuperBoldItalic;
                    continue;

                
                case "Merriweather-Regular":
                    textComp.GlobalFontType = FontType.Serif;
                    continue;

                case "Merriweather-Black":
                    textComp.GlobalFontType = FontType.SerifBold;
                    continue;

                case "Merriweather-Light":
                    textComp.GlobalFontType = FontType.Serif;
                    continue;

                case "Merriweather-Bold":
                    textComp.GlobalFontType = FontType.SerifBold;
                    continue;

                case "Merriweather-Italic":
                    textComp.GlobalFontType = FontType.SerifItalic;
                    continue;

                case "Merriweather-BlackItalic":
                    textComp.GlobalFontType = FontType.SerifSuperBoldItalic;
                    continue;

                default:
                    textComp.GlobalFontType = FontType.Sans;
                    continue;
            }
        }

        Debug.Log("Finished adjusting global font types");
    }
}
