/*
 * Extends the UI Text so its content and font follow the current language. Awake wires setter
 * callbacks into an AutoLocalizationUtility, reloads once and subscribes to
 * Localization.OnLanguageChange. A reload runs at once while the object is active in the
 * hierarchy. Otherwise it sets RequiresReload, which OnEnable consumes. Text updates pass the
 * stored ID, casing, prefix and suffix to the utility, which writes the result back through
 * TextSetter. Font changes run as a coroutine on Game.Coroutines that waits until the font manager
 * has loaded the language.
 */
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// An extension of a unity text UI component. Will automatically localize itself when it awakes, and when there are language changes.
/// </summary>
public class AutoLocalizedText : Text
{
	[SerializeField] private string stringID = "no_id";
	[SerializeField, FormerlySerializedAs("before")] protected string prefix = "";
	[SerializeField, FormerlySerializedAs("after")] protected string suffix = "";

	[SerializeField, FormerlySerializedAs("CustomCasing")] protected CaseType customCasing;
	[SerializeField, FormerlySerializedAs("LocalizeText")] protected bool localizeText = true;

	[SerializeField, FormerlySerializedAs("GlobalFontType")] protected FontType globalFontType;
	[SerializeField, FormerlySerializedAs("LocalizeFont")] protected bool localizeFont = true;

	protected bool RequiresReload { get; set; }

	protected AutoLocalizationUtility autoLoc = new AutoLocalizationUtility();
	private float baseSize;

	/// <summary>
	/// Hides Text.text. With localization on, an assigned value is stored as the string ID rather
	/// than shown. With it off, the value is shown as is. Either way a reload follows.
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

	public string TextLocID
	{
		get
		{
			// Returns an empty string while text localization is off.
			if (!LocalizeText) return string.Empty;
			return stringID;
		}
	}

	public string Prefix => prefix;
	public string Suffix => suffix;
	public CaseType CustomCasing { get => customCasing; set => customCasing = value; }
	public FontType GlobalFontType { get => globalFontType; set => globalFontType = value; }
	public bool LocalizeText { get => localizeText; set => localizeText = value; }
	public bool LocalizeFont { get => localizeFont; set => localizeFont = value; }

	/// <summary>
	/// Captures the font size on first read and keeps it as the base for language multipliers, so
	/// repeated scaling does not compound. A base of 0 is re-read on each access.
	/// </summary>
	protected float BaseFontSize {
		get
		{
			if (baseSize == 0)
			{
				baseSize = base.fontSize;
			}
			return baseSize;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		InitializeFontSetters();
		InitializeTextSetters();
		Reload();
		// Subscribed only after the first reload, and removed again in OnDestroy.
		Localization.OnLanguageChange += Reload;
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Set by Reload when it was called while the object was inactive.
		if (RequiresReload)
		{
			RequiresReload = false;
			ReloadOnEnable();
		}
	}

	protected override void OnDestroy()
	{
		autoLoc = null;
		Localization.OnLanguageChange -= Reload;
		base.OnDestroy();
	}

	#region Reload Methods
	/// <summary>
	/// Reloads the text and font of this gameobject using the data from the Localization class.
	/// </summary>
	protected virtual void ReloadOnEnable()
	{
		// The font update is skipped when no font manager exists or no font type is assigned.
		if (LocalizeFont && GenericFontManager<Font>.Me != null && GlobalFontType != FontType.UNASSIGNED)
		{
			autoLoc.UpdateFont();
		}

		// An empty ID skips the text update, so the current text stays.
		if (LocalizeText && !string.IsNullOrEmpty(stringID))
		{
			autoLoc.StringID = stringID;
			autoLoc.CustomCasing = CustomCasing;
			autoLoc.TextPrefix = Prefix;
			autoLoc.TextSuffix = Suffix;

			autoLoc.UpdateText();
		}
	}

	protected virtual void InitializeFontSetters()
	{
		autoLoc.FontSetter = HandleAutoLocalizationUtilityOnSetFont;

		autoLoc.FontSizeSetter = (language) => {
			// Example: base size 20 with multiplier 1.13 gives 22.6, which the int cast truncates
			// to 22.
			fontSize = (int) (BaseFontSize * GenericFontManager<Font>.Me.GetSizeMultiplier(language, GlobalFontType));
		};
	}

	protected virtual void InitializeTextSetters()
	{
		// Writes base.text directly. The overriding text setter would instead store the value as a
		// string ID and reload again.
		autoLoc.TextSetter = (newText) => { base.text = newText; };
	}
	#endregion

	#region Font Handling

	private System.Collections.IEnumerator FontUpdateCoroutine;

	private void HandleAutoLocalizationUtilityOnSetFont(string language)
	{
		// Stops any pending font wait so only the latest requested language's font is applied.
		if (FontUpdateCoroutine != null)
		{
			Game.Coroutines.StopCoroutine(FontUpdateCoroutine);
		}

		FontUpdateCoroutine = UpdateFontCoroutine(language);
		Game.Coroutines.StartCoroutine(FontUpdateCoroutine);
	}

	private IEnumerator UpdateFontCoroutine(string language)
	{
		// Polls once per frame until the font manager reports the language as loaded.
		while (!GenericFontManager<Font>.Me.HasLoadedLanguage(language))
		{
			yield return null;
		}

		font = GenericFontManager<Font>.Me.GetCurrentLanguageFont(GlobalFontType);
		// Cleared so the next request does not try to stop a finished coroutine.
		FontUpdateCoroutine = null;
	}
	#endregion

	#region Utility Methods
	/// <summary>
	/// If enabled, reloads the localization of this text and font.
	/// </summary>
	public void Reload(string language="")
	{
		// The language argument is not used. The reload depends only on whether the object is
		// active.
		if (gameObject.activeInHierarchy)
		{
			ReloadOnEnable();
			return;
		}

		RequiresReload = true;
	}
	#endregion
}
