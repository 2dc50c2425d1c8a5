/*
 * Button that also tints a TextMeshPro label for each selection state and manages the label's
 * localized text and font. DoStateTransition picks a colour from TextColors for the new state and
 * cross-fades the label when the colour-tint transition is set. SetText stores either a plain
 * string or a localization key, then restarts a coroutine on the shared Game.Coroutines host. That
 * coroutine waits until the font manager has loaded the current language, swaps in the Sans font
 * and rewrites the text. On a language change, localized text reloads at once if the button is
 * active, or waits until OnEnable.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TMPButton : Button
{
    #region Public Fields

    public TextMeshProUGUI Text { get => targetText; private set => targetText = value; }

    public ColorBlock TextColors { get => textColors; set => textColors = value; }

    /// <summary>
    /// The setter writes into the stored struct field, so it changes the normal colour in place.
    /// </summary>
    public Color TextBaseColor { get => textColors.normalColor; set => textColors.normalColor = value; }

    public Transition TextTransition { get => textTransition; private set => textTransition = value; }

    #endregion // Public Fields

    #region Private Fields

    [SerializeField]
    private TextMeshProUGUI targetText = null;
    [SerializeField]
    private ColorBlock textColors = new ColorBlock() {
        normalColor = Color.white,
        highlightedColor = Color.white,
        pressedColor = Color.white,
        selectedColor = Color.white,
        disabledColor = Color.grey,
        colorMultiplier = 1.0f,
        fadeDuration = 0f
    };
    [SerializeField]
    private Transition textTransition = Transition.ColorTint;

    /// <summary>
    /// Handle of the running font-update coroutine. It is cleared when the coroutine finishes, so
    /// ReloadFont only stops one that is still running.
    /// </summary>
    private IEnumerator FontUpdateCoroutine;

    private string textID;
    private bool useLocalization;
    /// <summary>
    /// Set when the language changes while the button is inactive.
    /// </summary>
    private bool reloadOnEnable;

    #endregion // Private Fields

    #region Superclass

    protected override void InstantClearState()
    {
        base.InstantClearState();

        var targetTransition = TextTransition;
        switch (targetTransition)
        {
            case Transition.ColorTint:
                // Clearing state snaps the label to white with no fade, not to the normal colour.
                StartColorTween(Color.white, true);
                break;
        }
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);

        Color targetColor;
        switch (state)
        {
            case SelectionState.Normal:
                targetColor = TextColors.normalColor;
                break;
            case SelectionState.Highlighted:
                targetColor = TextColors.highlightedColor;
                break;
            case SelectionState.Pressed:
                targetColor = TextColors.pressedColor;
                break;
            case SelectionState.Disabled:
                targetColor = TextColors.disabledColor;
                break;
            // Selected, and any other state, uses selectedColor.
            default:
                targetColor = TextColors.selectedColor;
                break;
        }

        // Inactive objects skip the tween, so their label keeps its previous colour.
        if (gameObject.activeInHierarchy)
        {
            switch (textTransition)
            {
                case Transition.ColorTint:
                    // colorMultiplier scales every channel, including alpha; the default of 1
                    // leaves the colour unchanged.
                    StartColorTween(targetColor * TextColors.colorMultiplier, instant);
                    break;
            }
        }
    }

    private void StartColorTween(Color targetColor, bool instant)
    {
        if (Text == null)
            return;

        // Passes ignoreTimeScale and useAlpha as true, so fades also run while time is scaled to
        // zero and alpha is faded too.
        Text.CrossFadeColor(targetColor, instant ? 0f : TextColors.fadeDuration, true, true);
    }
    #endregion // Superclass

    #region Languages

    public void SetText(string text, bool isLocKey = false)
    {
        useLocalization = isLocKey;
        textID = text;

        ReloadFont();
        // The text shows immediately, possibly in the previous font, and the coroutine writes it
        // again once the right font is ready.
        Text.SetText(useLocalization ? Localization.Get(text) : text);
    }

    private void ReloadText()
    {
        // Plain text does not depend on the language, so it is left alone.
        if (!useLocalization)
            return;

        ReloadFont();
        Text.SetText(Localization.Get(this.textID));
    }

    private void ReloadFont()
    {
        // Only one update runs at a time: a new request cancels any pending one. The update runs
        // on the shared host, so it continues while this button is disabled.
        if (FontUpdateCoroutine != null)
            Game.Coroutines.StopCoroutine(FontUpdateCoroutine);

        FontUpdateCoroutine = UpdateFontCoroutine();
        Game.Coroutines.StartCoroutine(FontUpdateCoroutine);
    }

    private IEnumerator UpdateFontCoroutine()
    {
        // Polls once per frame until the font for the current language is available.
        while (!LanleTix.Singleton<GenericFontManager<TMP_FontAsset>>.Me.HasLoadedLanguage(Localization.language))
        {
            yield return null;
        }

        Text.font = LanleTix.Singleton<GenericFontManager<TMP_FontAsset>>.Me.GetCurrentLanguageFont(FontType.Sans);
        Text.SetText(useLocalization ? Localization.Get(this.textID) : this.textID);
        FontUpdateCoroutine = null;
    }

    private void ReadyForReload(string language)
    {
        if (gameObject.activeInHierarchy)
        {
            ReloadText();
        }
        else
        {
            reloadOnEnable = true;
        }
    }

    #endregion // Languages

    #region MonoBehavior

    protected override void Awake()
    {
        base.Awake();
        // Subscribed in Awake and removed in OnDestroy, so inactive buttons still learn of
        // language changes.
        Localization.OnLanguageChange += ReadyForReload;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (reloadOnEnable)
        {
            reloadOnEnable = false;
            ReloadText();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Localization.OnLanguageChange -= ReadyForReload;
    }
    #endregion // MonoBehavior
}
