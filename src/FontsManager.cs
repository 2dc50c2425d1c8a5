/*
 * Declares the two concrete font managers, one serving legacy Font assets and one serving
 * TextMeshPro font assets. It also declares the serializable data they are configured with: a
 * per-language pack, and the asset references for each weight within it.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using AssetBundles;

public class FontsManager : GenericFontManager<Font>
{
    public FontsManager() : base()
    {
    }
}

public class FontsManagerTMPro : GenericFontManager<TMP_FontAsset>
{
    public FontsManagerTMPro() : base()
    {
    }
}

[System.Serializable]
public class FontPack
{
    public LanguageTypes languageType; //Infos pack for that language

    public FontCollection sansFont;
    public FontCollection serifFont;

    /// <summary>
    /// Each bundle here is loaded and released together with the pack. Sans lookups cycle through
    /// these whenever the list is non-empty.
    /// </summary>
    public List<AssetBundleAssetReference> fallbackFonts;

    /// <summary>
    /// Index of the last fallback handed out, advanced modulo the list count on every sans lookup.
    /// </summary>
    public int fallbackCounter;
}

[System.Serializable]
public class FontCollection
{
    public AssetBundleAssetReference regularAsset;
    public AssetBundleAssetReference boldAsset;
    public AssetBundleAssetReference italicAsset;
    public AssetBundleAssetReference boldItalicAsset;

    public AssetBundleAssetReference semiBoldAsset;
    public AssetBundleAssetReference semiBoldItalicAsset;

    public AssetBundleAssetReference superBoldAsset;
    public AssetBundleAssetReference superBoldItalicAsset;

    public AssetBundleAssetReference mediumAsset;

    /// <summary>
    /// Returned by GetSizeMultiplier for this family; 1 leaves sizes unchanged.
    /// </summary>
    public float sizeMultiplier = 1;

    /// <summary>
    /// Copies each field into a new collection, so reassigning a slot on the clone leaves this one
    /// unchanged.
    /// </summary>
    public FontCollection Clone()
    {
        return new FontCollection
        {
            regularAsset = this.regularAsset,
            boldAsset = this.boldAsset,
            italicAsset = this.italicAsset,
            boldItalicAsset = this.boldItalicAsset,

            semiBoldAsset = this.semiBoldAsset,
            semiBoldItalicAsset = this.semiBoldItalicAsset,

            superBoldAsset = this.superBoldAsset,
            superBoldItalicAsset = this.superBoldItalicAsset,

            mediumAsset = this.mediumAsset,

            sizeMultiplier = this.sizeMultiplier
        };
    }
}
