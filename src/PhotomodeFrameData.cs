/*
 * Serializable data for photo-mode logos and frames. Each holds a base sprite, a name and a list
 * of per-language sprites looked up by an exact key match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
[Serializable]
public class PhotomodeLogoData
{

    public Sprite BaseLogoSprite => baseLogoSprite;

    public string LogoName => logoName;
    
    /// <summary>
    /// Returns the sprite of the first entry whose key equals language. It returns null when no
    /// entry matches or the match has no sprite; it does not fall back to the base sprite.
    /// </summary>
    public Sprite GetLogoForLangauge(string language)
    {
        Sprite result;
        if ((result = this.logoLocalizedDataCollection.Find((PhotomodeLocalizedLogo x) => x.Key == language)?.Value) == null)
        {
            result = null;
        }
        return result;
    }

    [SerializeField]
    private Sprite baseLogoSprite;

    [SerializeField]
    private string logoName;

    [SerializeField]
    private List<PhotomodeLocalizedLogo> logoLocalizedDataCollection;
}
[Serializable]
public class PhotomodeFrameData
{

    public Sprite BaseFrameSprite => baseFrameSprite;

    public string FrameName => frameName;

    public Image.Type ImageType => imageType;

    /// <summary>
    /// Same lookup as the logo version. A missing or empty match gives null, not BaseFrameSprite.
    /// </summary>
    public Sprite GetFrameForLangauge(string language)
    {
        Sprite result;
        if ((result = this.frameLocalizedDataCollection.Find((PhotomodeLocalizedFrame x) => x.Key == language)?.Value) == null)
        {
            result = null;
        }
        return result;
    }
    
    [SerializeField]
    private Sprite baseFrameSprite;

    [SerializeField]
    private string frameName;

    /// <summary>
    /// Sliced is the default fill type for frames set in the Inspector.
    /// </summary>
    [SerializeField]
    private Image.Type imageType = Image.Type.Sliced;

    [SerializeField]
    private List<PhotomodeLocalizedFrame> frameLocalizedDataCollection;
}
/// <summary>
/// Pairs a language key with a logo sprite.
/// </summary>
[Serializable]
public class PhotomodeLocalizedLogo : LanleTix.SerializablePair<string, Sprite>
{
}
/// <summary>
/// Pairs a language key with a frame sprite.
/// </summary>
[Serializable]
public class PhotomodeLocalizedFrame : LanleTix.SerializablePair<string, Sprite>
{
}
