/*
 * Shows TextMeshPro text looked up by string ID, then wrapped with prefix and suffix, optionally
 * filled with sprites, formatted with stored parameters and re-cased; it also swaps font and size
 * per language. Setting text, a language change and a controller change all go through Reload.
 * Reload applies the update at once when the object is active in the hierarchy; otherwise it sets
 * RequiresReload so that OnEnable applies it later. Because a language's font may not be loaded
 * yet, a coroutine on Game.Coroutines polls each frame until the font can be set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class AutoLocalizedTextMeshProUGUI : TextMeshProUGUI
{
    /// <summary>
    /// Holds the lookup key while localizeText is on; the text setter writes here instead of to the
    /// displayed text.
    /// </summary>
    [SerializeField] private string stringID = "no_id";

    [SerializeField][FormerlySerializedAs("before")] protected string prefix = "";
    [SerializeField][FormerlySerializedAs("after")] protected string suffix = "";

    [SerializeField][FormerlySerializedAs("CustomCasing")] protected CaseType customCasing;
    
    [SerializeField][FormerlySerializedAs("GlobalFontType")] protected FontType globalFontType;
    
    [SerializeField][FormerlySerializedAs("LocalizeText")] protected bool localizeText = true;
    [SerializeField][FormerlySerializedAs("LocalizeFont")] protected bool localizeFont = true;
    
    [Tooltip("Select this only when necessary! Performance overhead.")]
    [SerializeField] private bool checkTextForSprites;
    /// <summary>
    /// Filled by AddFormatParams and kept across reloads until ClearFormatParams; neither call
    /// triggers Reload, so the shown text changes only on the next reload.
    /// </summary>
    private readonly List<object> formatParams = new List<object>();
    
    protected bool RequiresReload { get; set; }

    /// <summary>
    /// With localization on, the assigned value is treated as a string ID and its translation is
    /// displayed; with it off, the value is shown as is.
    /// </summary>
    public new string text
    {
        get => base.text;
        set
        {
            if (LocalizeText)
            {
                stringID = value;
            }
            else
            {
                base.text = value;
            }

            Reload();
        }
    }

    public string TextLocID => !LocalizeText ? string.Empty : stringID;
    
    public string Prefix { get => Regex.Unescape(prefix); set => prefix = value; }
    public string Suffix => Regex.Unescape(suffix);
    public CaseType CustomCasing { get => customCasing; set => customCasing = value; }
    public FontType GlobalFontType { get => globalFontType; set => globalFontType = value; }
    public bool LocalizeText { get => localizeText; set => localizeText = value; }
    public bool LocalizeFont { get => localizeFont; set => localizeFont = value; }
    
    private float? baseSize;
    /// <summary>
    /// Captures fontSize the first time it is read and reuses it, so per-language multipliers
    /// always scale the original size; without the cache, a 1.2 multiplier applied on two reloads
    /// would turn 30 into 36 and then 43.
    /// </summary>
    private float BaseFontSize => baseSize ?? (float)(baseSize = fontSize);

    protected override void Awake()
    {
        base.Awake();
        Reload();
        // Subscribed in Awake and removed in OnDestroy, so a disabled instance is still flagged
        // through Reload and refreshes when it is enabled.
        Localization.OnLanguageChange += OnLanguageChange;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (RequiresReload)
        {
            RequiresReload = false;
            ReloadOnEnable();
        }

        // Controller changes are followed only for sprite-filled text; OnDisable removes the
        // handler unconditionally, and removing a handler that was never added does nothing.
        if (checkTextForSprites && Game.Input != null)
        {
            Game.Input.OnControllerChanged += OnControllerChanged;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (Game.Input != null)
        {
            Game.Input.OnControllerChanged -= OnControllerChanged;
        }
    }

    protected override void OnDestroy()
    {
        Localization.OnLanguageChange -= OnLanguageChange;
        base.OnDestroy();
    }

    protected virtual void ReloadOnEnable()
    {
        if (LocalizeFont)
        {
            UpdateFont();
        }
        
        if (LocalizeText)
        {
            UpdateText();
        }
    }

    private void UpdateText()
    {
        if (string.IsNullOrEmpty(stringID))
        {
            base.text = string.Empty;
            return;
        }

        string translatedValue = AutoLocalizationUtility.Translate(stringID, Prefix, Suffix);

        // Order matters: sprites are inserted into the translated string before formatting, and
        // casing runs last so it also covers the formatted parameters.
        if (checkTextForSprites && LocalizationHelpers.CanGetSprites)
        {
            translatedValue = LocalizationHelpers.GetTextFilledWithSprites(translatedValue);
        }

        if (formatParams.Count > 0)
        {
            translatedValue = AutoLocalizationUtility.Format(translatedValue, formatParams.ToArray());
        }
        
        translatedValue = AutoLocalizationUtility.SetTextCasing(translatedValue, CustomCasing);

        base.text = translatedValue;
    }

    private void UpdateFont()
    {
        if (GlobalFontType == FontType.None || LanleTix.Singleton<GenericFontManager<TMP_FontAsset>>.Me == null)
        {
            return;
        }

        var currentLanguage = Localization.language;
        UpdateFontSize(currentLanguage);
        HandleAutoLocalizationUtilityOnSetFont(currentLanguage);
    }

    private void UpdateFontSize(string language)
    {
        // The cast truncates: a base of 30 with a multiplier of 1.15 gives 34.5, which ends as 34.
        fontSize = (int)(BaseFontSize * LanleTix.Singleton<GenericFontManager<TMP_FontAsset>>.Me.GetSizeMultiplier(language, GlobalFontType));
    }
    
    private void HandleAutoLocalizationUtilityOnSetFont(string language)
    {
        // Stops any earlier poll, so only one coroutine at a time writes the font and a poll for a
        // previous language cannot overwrite the current choice.
        if (fontUpdateCoroutine != null)
        {
            Game.Coroutines.StopCoroutine(fontUpdateCoroutine);
            fontUpdateCoroutine = null;
        }

        if (!TrySetFont(language))
        {
            // Runs on Game.Coroutines rather than on this component, so the poll continues while
            // this object is inactive.
            fontUpdateCoroutine = Game.Coroutines.StartCoroutine(UpdateFontCoroutine(language));
        }
    }

    private Coroutine fontUpdateCoroutine;

    private IEnumerator UpdateFontCoroutine(string language)
    {
        while (!TrySetFont(language))
        {
            yield return null;
        }
        
        fontUpdateCoroutine = null;
    }

    private bool TrySetFont(string language)
    {
        if (!LanleTix.Singleton<GenericFontManager<Font>>.Me.HasLoadedLanguage(language))
        {
            return false;
        }
        
        font = LanleTix.Singleton<GenericFontManager<TMP_FontAsset>>.Me.GetCurrentLanguageFont(GlobalFontType);
        return true;
    }

    public void Reload()
    {
        if (gameObject.activeInHierarchy)
        {
            ReloadOnEnable();
        }
        else
        {
            RequiresReload = true;
        }
    }

    private void OnControllerChanged(ControllerType a)
    {
        Reload();
    }

    private void OnLanguageChange(string _)
    {
        Reload();
    }

    public void AddFormatParams(params object[] parameters)
    {
        formatParams.AddRange(parameters);
    }

    public void ClearFormatParams()
    {
        formatParams.Clear();
    }
}
