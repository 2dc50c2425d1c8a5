/*
 * Keeps one font set per language loaded from asset bundles and hands out font assets and size
 * multipliers for a FontType. On Init it requests the default sans and serif collections, starts
 * loading the pack for the current Localization language and listens for later language changes. A
 * load runs as a coroutine: it waits for the bundle system, requests the new pack's bundles and
 * waits until one collection is ready. It then releases the previous pack and moves
 * LoadingLanguageName into LoadedLanguageName. Lookups go from a language name through
 * languageDataCells to a LanguageTypes value, then to the matching FontPack.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A singleton for fetching fonts and button sizes
/// </summary>
public class GenericFontManager<T_FontType> : LanleTix.Singleton<GenericFontManager<T_FontType>> where T_FontType : UnityEngine.Object
{
    #region Public Properties

    /// <summary>
    /// ISO-639-2 language name that the system has loaded font assets for, or empty if nothing has been loaded yet.
    /// </summary>
    public string LoadedLanguageName { get; private set; }

    /// <summary>
    /// ISO-639-2 language name that the system is currently loading font assets for, or empty if the system is not loading anything.
    /// </summary>
    public string LoadingLanguageName { get; private set; }

    /// <summary>
    /// `True` if the system is currently loading font assets, `false` if otherwise.
    /// </summary>
    public bool IsLoadingFontAssets => !String.IsNullOrEmpty(LoadingLanguageName);

    #endregion

    #region Private Properties

    /// <summary>
    /// Holds the running language-load coroutine so LoadFont can stop it when another language is
    /// requested; it is set back to null when a load completes.
    /// </summary>
    private IEnumerator FontLoadCoroutine { get; set; }

    #endregion

    #region Serialized Fields

    /// <summary>
    /// Collections used before any language has finished loading; their bundles are requested once
    /// by LoadDefaultFonts and are not released by this class.
    /// </summary>
    [SerializeField]
    private FontCollection defaultSans;
    [SerializeField]
    private FontCollection defaultSerif;
    /// <summary>
    /// One pack per LanguageTypes value; lookups take the first pack whose languageType matches.
    /// </summary>
    [SerializeField]
    private List<FontPack> fontsPerLanguageType;
    /// <summary>
    /// Maps ISO-639-2 names to LanguageTypes; GetFontDataCell returns the first cell whose Language
    /// equals the name.
    /// </summary>
    [SerializeField]
    private List<FontLanguageDataCell> languageDataCells;

    #endregion

    #region Public Functions
    /// <summary>
    /// Gets font asset depending on the current language ISO-639-2 code that is loaded, or defaults if the language is not loaded for the passed in `FontType`.
    /// (e.g. If the language is set as Russian, passing in `FontType.Sans` would grab the Noto Sans Russian font asset).
    /// </summary>
    /// <returns>The current language font asset.</returns>
    /// <param name="type">Font Type that is either Sans or Serif with a specific weight/italic type.</param>
    public virtual T_FontType GetCurrentLanguageFont(FontType type)
    {
        // The family is chosen from the enum name: FontType.SerifBold gives "SerifBold", which
        // lacks "Sans", so it is treated as serif. Any value whose name lacks "Sans" takes the
        // serif side of the fallbacks below.
        bool isSans = type.ToString().Contains("Sans");
        //Return the default font asset if there is no loaded language
        if (String.IsNullOrEmpty(LoadedLanguageName))
        {
            // Before the first language load completes, only the regular weight of the default
            // family is returned, whatever weight was asked for.
            return !isSans ? defaultSerif.regularAsset.LoadAsset<T_FontType>() : defaultSans.regularAsset.LoadAsset<T_FontType>();
        }

        var languageFontData = GetFontDataCell(LoadedLanguageName);

        var fontsPerLanguage = fontsPerLanguageType.FirstOrDefault(x => x.languageType == languageFontData.LanguageType);

        // When the pack has fallback fonts, every sans request returns one of them instead of a
        // weighted font; serif requests skip this block.
        if (isSans && fontsPerLanguage.fallbackFonts.Count > 0)
        {
            // Rotates through the fallbacks and stores the position on the pack. With three
            // fallbacks and a counter of 0, successive sans calls return indexes 1, 2, 0, 1 and so
            // on.
            fontsPerLanguage.fallbackCounter = (fontsPerLanguage.fallbackCounter + 1) % fontsPerLanguage.fallbackFonts.Count;
            return fontsPerLanguage.fallbackFonts[fontsPerLanguage.fallbackCounter].LoadAsset<T_FontType>();
        }

        T_FontType langFont;

        switch (type)
        {
            case FontType.Sans:
                langFont = fontsPerLanguage.sansFont.regularAsset.LoadAsset<T_FontType>();
                break;
            case FontType.SansBold:
                langFont = fontsPerLanguage.sansFont.boldAsset.LoadAsset<T_FontType>();
                break;
            case FontType.SansItalic:
                langFont = fontsPerLanguage.sansFont.italicAsset.LoadAsset<T_FontType>();
                break;
            case FontType.SansBoldItalic:
                langFont = fontsPerLanguage.sansFont.boldItalicAsset.LoadAsset<T_FontType>();
                break;

            case FontType.SansSemiBold:
                langFont = fontsPerLanguage.sansFont.semiBoldAsset.LoadAsset<T_FontType>();
                break;
            case FontType.SansSemiBoldItalic:
                langFont = fontsPerLanguage.sansFont.semiBoldItalicAsset.LoadAsset<T_FontType>();
                break;

            case FontType.SansSuperBold:
                langFont = fontsPerLanguage.sansFont.superBoldAsset.LoadAsset<T_FontType>();
                break;
            case FontType.SansSuperBoldItalic:
                langFont = fontsPerLanguage.sansFont.superBoldItalicAsset.LoadAsset<T_FontType>();
                break;

            case FontType.SansMedium:
                langFont = fontsPerLanguage.sansFont.mediumAsset.LoadAsset<T_FontType>();
                break;

            case FontType.Serif:
                langFont = fontsPerLanguage.serifFont.regularAsset.LoadAsset<T_FontType>();
                break;
            case FontType.SerifBold:
                langFont = fontsPerLanguage.serifFont.boldAsset.LoadAsset<T_FontType>();
                break;
            case FontType.SerifItalic:
                langFont = fontsPerLanguage.serifFont.italicAsset.LoadAsset<T_FontType>();
                break;
            case FontType.SerifBoldItalic:
                langFont = fontsPerLanguage.serifFont.boldItalicAsset.LoadAsset<T_FontType>();
                break;

            case FontType.SerifSemiBold:
                langFont = fontsPerLanguage.serifFont.semiBoldAsset.LoadAsset<T_FontType>();
                break;
            case FontType.SerifSemiBoldItalic:
                langFont = fontsPerLanguage.serifFont.semiBoldItalicAsset.LoadAsset<T_FontType>();
                break;

            case FontType.SerifSuperBold:
                langFont = fontsPerLanguage.serifFont.superBoldAsset.LoadAsset<T_FontType>();
                break;
            case FontType.SerifSuperBoldItalic:
                langFont = fontsPerLanguage.serifFont.superBoldItalicAsset.LoadAsset<T_FontType>();
                break;

            case FontType.SerifMedium:
                langFont = fontsPerLanguage.serifFont.mediumAsset.LoadAsset<T_FontType>();
                break;
            // Values not listed above take the default sans regular font rather than one from the
            // language pack.
            default:
                langFont = defaultSans.regularAsset.LoadAsset<T_FontType>();
                break;
        }

        // A weight missing from the pack falls back to the regular asset of the same family in
        // that pack. For example, SerifMedium without a medium asset returns the pack's serif
        // regular.
        if (langFont == null)
        {
            langFont = isSans ? fontsPerLanguage.sansFont.regularAsset.LoadAsset<T_FontType>() : fontsPerLanguage.serifFont.regularAsset.LoadAsset<T_FontType>();
        }

        return langFont;
    }

    /// <summary>
    /// Gets the font asset size multiplier for the given ISO-639-2 language and `FontType`. Use this to adjust font sizes for requested languages with different font asset sizes.
    /// </summary>
    /// <returns>The size multiplier for the referenced font asset in that language.</returns>
    /// <param name="language">ISO-639-2 language name to get the font asset size multiplier from</param>
    /// <param name="type">Font Type that is either Sans or Serif with a specific weight/italic type.</param>
    public virtual float GetSizeMultiplier(string language, FontType type)
    {
        // Linear search by language name; the first matching cell decides the result.
        for (int i = 0; i < languageDataCells.Count; i++)
        {
            if (languageDataCells[i].Language == language)
            {
                var fontsPerLanguage = fontsPerLanguageType.FirstOrDefault(x => x.languageType == languageDataCells[i].LanguageType);

                // Every Sans value returns the sans multiplier and every Serif value the serif
                // one. Any other value, such as FontType.None, falls through to 1.
                switch (type)
                {
                    case FontType.Sans:
                    case FontType.SansBold:
                    case FontType.SansItalic:
                    case FontType.SansBoldItalic:
                    case FontType.SansSemiBold:
                    case FontType.SansSemiBoldItalic:
                    case FontType.SansSuperBold:
                    case FontType.SansSuperBoldItalic:
                    case FontType.SansMedium:
                        return fontsPerLanguage.sansFont.sizeMultiplier;

                    case FontType.Serif:
                    case FontType.SerifBold:
                    case FontType.SerifItalic:
                    case FontType.SerifBoldItalic:
                    case FontType.SerifSemiBold:
                    case FontType.SerifSemiBoldItalic:
                    case FontType.SerifSuperBold:
                    case FontType.SerifSuperBoldItalic:
                    case FontType.SerifMedium:
                        return fontsPerLanguage.serifFont.sizeMultiplier;
                }

                return 1;
            }
        }
        // An unknown language is logged and treated as needing no scaling.
        Debug.LogError("Language <" + language + "> is not supported by FontManager.");

        return 1;
    }

    /// <summary>
    /// Returns `true` if the language requested is loaded, `false` if otherwise.
    /// </summary>
    /// <param name="language">ISO-639-2 language name to check if the font asset is loaded</param>
    public bool HasLoadedLanguage(string language)
    {
        // Compares only against a finished load; a language still in progress reports false.
        return LoadedLanguageName == language;
    }

    #endregion

    #region UnityEngine & Event Functions

    /// <summary>
    /// Default fonts and the current language start loading side by side. Both coroutines wait for
    /// the bundle system, so nothing here requires it to be ready yet.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        StartCoroutine(LoadDefaultFonts());

        LoadFont(Localization.language);

        // Subscribed after the first LoadFont, so the initial language is requested directly and
        // later changes come through the handler.
        Localization.OnLanguageChange += HandleLocalizationOnLanguageChange;
    }

    #endregion

    #region Protected Functions

    /// Remove the delegate event listener functions.
    protected override void SingletonClose()
    {
        // Paired with the subscription in Init so a closed singleton no longer reacts to language
        // changes.
        Localization.OnLanguageChange -= HandleLocalizationOnLanguageChange;
    }

    #endregion

    #region Private Functions

    private IEnumerator LoadDefaultFonts()
    {
        // Bundle requests are issued only once the bundle system exists and reports Initialized.
        yield return new WaitUntil(() => Game.AssetBundles != null && Game.AssetBundles.Initialized);
        TriggerLoadFontCollection(defaultSans);
        TriggerLoadFontCollection(defaultSerif);
    }

    private void HandleLocalizationOnLanguageChange(string languageName)
    {
        // Skipping a language that is already loaded or being loaded avoids requesting its bundles
        // twice and restarting a load in progress.
        if (LoadedLanguageName == languageName || LoadingLanguageName == languageName)
        {
            return;
        }

        LoadFont(languageName);
    }

    private void LoadFont(string language)
    {
        // Languages without a data cell or without a matching pack are ignored, leaving the
        // current fonts in place.
        var languageFontDataCell = GetFontDataCell(language);

        if (languageFontDataCell == null)
        {
            return;
        }

        var languageFontPack = fontsPerLanguageType.FirstOrDefault(x => x.languageType == languageFontDataCell.LanguageType);

        if (languageFontPack == null)
        {
            return;
        }

        // A previous load is cancelled before a new one starts.
        if (FontLoadCoroutine != null)
        {
            // Only a load that has passed its first wait has requested bundles, and those requests
            // are released here so counts stay balanced. A load still waiting for the bundle
            // system has requested nothing and is simply stopped.
            if (IsLoadingFontAssets)
            {
                var loadingDataCell = GetFontDataCell(LoadingLanguageName);
                TriggerUnloadFontPack(fontsPerLanguageType.FirstOrDefault(x => x.languageType == loadingDataCell.LanguageType));
                LoadingLanguageName = String.Empty;
            }
            StopCoroutine(FontLoadCoroutine);
        }

        // The iterator is kept in a field because StopCoroutine needs this same instance later.
        FontLoadCoroutine = LoadLanguageFontAssetsCoroutine(languageFontDataCell);
        StartCoroutine(FontLoadCoroutine);
    }

    private IEnumerator LoadLanguageFontAssetsCoroutine(FontLanguageDataCell fontDataCell)
    {
        yield return new WaitUntil(() => Game.AssetBundles != null && Game.AssetBundles.Initialized);

        // Set only after the wait, which is how LoadFont tells whether this coroutine has already
        // requested bundles.
        LoadingLanguageName = fontDataCell.Language;
        var languageFontPack = fontsPerLanguageType.FirstOrDefault(x => x.languageType == fontDataCell.LanguageType);

        //Call asset manager to load that language font asset
        TriggerLoadFontPack(languageFontPack);

        //Check if the collections are loaded, use an OR statement for test font case where asset buttons are available
        yield return new WaitUntil(() => AreFontCollectionAssetsLoaded(languageFontPack.sansFont) || AreFontCollectionAssetsLoaded(languageFontPack.serifFont));

        //Unload the previous language's font assets
        if (!String.IsNullOrEmpty(LoadedLanguageName))
        {
            // The old pack is released only after the new pack's bundles are ready. Lookups
            // therefore keep working with the old fonts during the load, and bundles named by both
            // packs are requested again before the old pack's counts are decreased.
            var loadedDataCell = GetFontDataCell(LoadedLanguageName);
            TriggerUnloadFontPack(fontsPerLanguageType.FirstOrDefault(x => x.languageType == loadedDataCell.LanguageType));
        }

        // Promotes the finished load: from here GetCurrentLanguageFont serves the new language and
        // IsLoadingFontAssets reports false.
        LoadedLanguageName = LoadingLanguageName;

        LoadingLanguageName = String.Empty;

        // Cleared so the next LoadFont does not try to stop or unwind a finished coroutine.
        FontLoadCoroutine = null;
    }

    /// <summary>
    /// Requests every fallback bundle and all nine slots of both collections. TriggerUnloadFontPack
    /// releases exactly the same set, one decrease per request.
    /// </summary>
    private void TriggerLoadFontPack(FontPack fontPack)
    {
        if (fontPack == null)
        {
            return;
        }

        foreach (var fallbackFont in fontPack.fallbackFonts)
        {
            Game.AssetBundles.LoadAssetBundle(fallbackFont.AssetBundleName, null);
        }

        TriggerLoadFontCollection(fontPack.sansFont);
        TriggerLoadFontCollection(fontPack.serifFont);
    }

    private void TriggerUnloadFontPack(FontPack fontPack)
    {
        if (fontPack == null)
        {
            return;
        }

        foreach (var fallbackFont in fontPack.fallbackFonts)
        {
            Game.AssetBundles.DecreaseAssetBundleReferenceCount(fallbackFont.AssetBundleName, null);
        }

        TriggerUnloadFontCollection(fontPack.sansFont);
        TriggerUnloadFontCollection(fontPack.serifFont);
        // After all decreases, bundles that no longer have references are unloaded in one pass.
        Game.AssetBundles.UnloadUnusedAssetBundles();
    }

    private bool AreFontCollectionAssetsLoaded(FontCollection fontCollection)
    {
        // True only when all nine slots report ready; a single unready slot keeps the load
        // coroutine waiting on this collection.
        return fontCollection.regularAsset.AreAssetBundlesReady() &&
               fontCollection.boldAsset.AreAssetBundlesReady() &&
               fontCollection.italicAsset.AreAssetBundlesReady() &&
               fontCollection.boldItalicAsset.AreAssetBundlesReady() &&

               fontCollection.semiBoldAsset.AreAssetBundlesReady() &&
               fontCollection.semiBoldItalicAsset.AreAssetBundlesReady() &&

               fontCollection.superBoldAsset.AreAssetBundlesReady() &&
               fontCollection.superBoldItalicAsset.AreAssetBundlesReady() &&

               fontCollection.mediumAsset.AreAssetBundlesReady();
    }

    private void TriggerLoadFontCollection(FontCollection fontCollection)
    {
        // A bundle named by several slots is requested once per slot, matching the one decrease
        // per slot in TriggerUnloadFontCollection.
        Game.AssetBundles.LoadAssetBundle(fontCollection.regularAsset.AssetBundleName, null);
        Game.AssetBundles.LoadAssetBundle(fontCollection.boldAsset.AssetBundleName, null);
        Game.AssetBundles.LoadAssetBundle(fontCollection.italicAsset.AssetBundleName, null);
        Game.AssetBundles.LoadAssetBundle(fontCollection.boldItalicAsset.AssetBundleName, null);

        Game.AssetBundles.LoadAssetBundle(fontCollection.semiBoldAsset.AssetBundleName, null);
        Game.AssetBundles.LoadAssetBundle(fontCollection.semiBoldItalicAsset.AssetBundleName, null);

        Game.AssetBundles.LoadAssetBundle(fontCollection.superBoldAsset.AssetBundleName, null);
        Game.AssetBundles.LoadAssetBundle(fontCollection.superBoldItalicAsset.AssetBundleName, null);

        Game.AssetBundles.LoadAssetBundle(fontCollection.mediumAsset.AssetBundleName, null);
    }

    private void TriggerUnloadFontCollection(FontCollection fontCollection)
    {
        Game.AssetBundles.DecreaseAssetBundleReferenceCount(fontCollection.regularAsset.AssetBundleName, null);
        Game.AssetBundles.DecreaseAssetBundleReferenceCount(fontCollection.boldAsset.AssetBundleName, null);
        Game.AssetBundles.DecreaseAssetBundleReferenceCount(fontCollection.italicAsset.AssetBundleName, null);
        Game.AssetBundles.DecreaseAssetBundleReferenceCount(fontCollection.boldItalicAsset.AssetBundleName, null);

        Game.AssetBundles.DecreaseAssetBundleReferenceCount(fontCollection.semiBoldAsset.AssetBundleName, null);
        Game.AssetBundles.DecreaseAssetBundleReferenceCount(fontCollection.semiBoldItalicAsset.AssetBundleName, null);

        Game.AssetBundles.DecreaseAssetBundleReferenceCount(fontCollection.superBoldAsset.AssetBundleName, null);
        Game.AssetBundles.DecreaseAssetBundleReferenceCount(fontCollection.superBoldItalicAsset.AssetBundleName, null);

        Game.AssetBundles.DecreaseAssetBundleReferenceCount(fontCollection.mediumAsset.AssetBundleName, null);
    }

    private FontLanguageDataCell GetFontDataCell(string language)
    {
        // Returns null for an unknown name, which LoadFont checks for.
        return languageDataCells.FirstOrDefault(x => x.Language.Equals(language));
    }

    #endregion
}

/// <summary>
/// Serialized mapping from a language name string to the LanguageTypes value that selects a
/// FontPack; the properties expose both fields read-only.
/// </summary>
[System.Serializable]
public class FontLanguageDataCell
{
    public string Language => language;
    public LanguageTypes LanguageType => languageType;

    [SerializeField]
    private LanguageTypes languageType;
    [SerializeField]
    private string language;
}
