/*
 * Fills localized text with sprite markup: it expands each [sprite:Asset.Name] tag through
 * TextIconsBank after applying the format parameters.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using LanleTix;

public static class LocalizationHelpers
{
    #region Sprites

    private const string SpriteRegex = @"(.*)\[sprite:(\w+)[.](\w+)\](.*)$";
    private static Regex reg = new Regex(SpriteRegex);
    /// <summary>
    /// Sprite lookup needs both the icon bank singleton and Game.Input to exist.
    /// </summary>
    public static bool CanGetSprites => LanleTix.Singleton<TextIconsBank>.Me != null && Game.Input != null;
    
    public static string GetTextFilledWithSprites(string baseText)
    {
        return GetTextFilledWithSprites(baseText, new string[0]);
    }

    public static string GetTextFilledWithSprites(string baseText, string[] textParams)
    {
        string temp;
        baseText.TryFormat(out temp, textParams);
        // Group 1 is greedy, so each match finds the last remaining tag. For "A [sprite:Pad.Jump]
        // B", asset is "Pad" and variable is "Jump". The text between groups 1 and 4 is swapped
        // for the sprite markup, and matching restarts until no tag is left.
        Match m = reg.Match(temp);
        while (m.Success)
        {
            string assetName = m.Groups[2].Captures[0].Value;
            string variableName = m.Groups[3].Captures[0].Value;

            temp = temp.Remove(m.Groups[1].Index + m.Groups[1].Length, m.Groups[4].Index - (m.Groups[1].Index + m.Groups[1].Length))
                .Insert(m.Groups[1].Index + m.Groups[1].Length, TextIconsBank.GetSpriteFromAsset(assetName, variableName, 1f));
            m = reg.Match(temp);
        }

        return temp;
    }
    #endregion
}
