/*
 * Drives one perk toggle button in the leaderboards perk list, keeping its frame sprite, title
 * gradient, percentage colour and extra images in step with whether its perk is unlocked. Awake
 * hooks the button's selection, select and deselect events, and OnDestroy unhooks them. Each press
 * goes through OnSelectionStateChanged, which flips the perk's unlock state and redraws the entry.
 * Hover and normal frames are applied only while the perk is locked, so an unlocked entry keeps
 * its selected frame. The list assigns perkData; until then the unlock refresh does nothing.
 */
using System;
using CS.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUILeaderboardsPerkEntry : MonoBehaviour
{
    [Header("Gfx")]
    [SerializeField] private Sprite selectedFrame;

    [SerializeField] private Sprite hoverFrame;

    [SerializeField] private Sprite normalFrame;

    [Header("Colors")]
    [SerializeField] private Color disabledPercentageColor;

    [SerializeField] private Color activatedPercentageColor;

    [Header("Bindings")]
    [SerializeField] public CustomHighlightButton button;

    [SerializeField] public Image icon;

    [SerializeField] public AutoLocalizedTextMeshProUGUI titleLabel;

    [SerializeField] private TMPVerticalGradient SelectedTextGradient;

    [SerializeField] private TMPVerticalGradient DeselectedTextGradient;

    [SerializeField] private Image frameHighlight;
    public AutoLocalizedTextMeshProUGUI desc;
    public AutoLocalizedText percentage;

    /// <summary>
    /// Images switched on while the perk is unlocked and off while it is locked; an empty array
    /// just skips that step.
    /// </summary>
    public Image[] enableOnActive = new Image[0];

    [HideInInspector]
    public BasicPerk perkData;

    /// <summary>
    /// False when no perk is assigned, so an unbound entry always takes hover and normal frames.
    /// </summary>
    public bool Activated { get => perkData != null && perkData.IsUnlock; }

    /// <summary>
    /// Read by the list's Update to find which entry a UIAccept2 press applies to.
    /// </summary>
    public bool IsSelected { get; private set; }

    #region Monobehaviour Functions
    void Awake()
    {
        button.SelectionStateChanged += OnSelectionStateChanged;
        button.OnSelectEvent += OnSelect;
        button.OnDeselectEvent += OnDeselect;
    }

    void Start()
    {
        // Starts every entry in the normal look and unselected; the null event data is never read.
        OnDeselect(null);
    }

    void OnDestroy()
    {
        button.SelectionStateChanged -= OnSelectionStateChanged;
        button.OnSelectEvent -= OnSelect;
        button.OnDeselectEvent -= OnDeselect;
    }

    /// <summary>
    /// The highlight is drawn before IsSelected is set, so a locked entry shows the hover frame as
    /// soon as it gains focus.
    /// </summary>
    void OnSelect(BaseEventData eventData)
    {
        OnSelectionStateChanged(ButtonSelectionState.Highlighted);
        IsSelected = true;
    }

    void OnDeselect(BaseEventData eventData)
    {
        OnSelectionStateChanged(ButtonSelectionState.Normal);
        IsSelected = false;
    }

    void OnEnable()
    {
        // Re-applies the look each time the entry is re-enabled, since the perk's unlock state may
        // have changed while it was hidden.
        RefreshUnlockState();
    }
    #endregion Monobehaviour Functions

    #region Unlock Functions
    private void RefreshUnlockState()
    {
        if (perkData == null)
            return;

        if (perkData.IsUnlock)
        {
            OnPerkEntryUnlocked();
            return;
        }

        OnPerkEntryLocked();
    }

    /// <summary>
    /// Toggles the perk: a locked perk is unlocked through Unlock, and an unlocked one is re-locked
    /// with ForceSetUnlock(false). The visuals are then redrawn to match the new state.
    /// </summary>
    private void OnPerkEntryPressed()
    {
        if (perkData == null)
        {
            Debug.LogError("[GUILeaderboardsPerkEntry] perkData null!");
            return;
        }

        if (!perkData.IsUnlock)
        {
            perkData.Unlock();
            OnPerkEntryUnlocked();
            return;
        }

        perkData.ForceSetUnlock(false);
        OnPerkEntryLocked();
    }

    void OnPerkEntryUnlocked()
    {
        foreach (Image img in enableOnActive)
        {
            img.enabled = true;
        }
        percentage.color = activatedPercentageColor;
        titleLabel.SetVerticalGradient(SelectedTextGradient.PrimaryColor, SelectedTextGradient.SecondaryColor);
        // The selected frame marks an unlocked perk, and the hover and normal cases below leave it
        // in place.
        button.SetTargetGraphicsSprite(selectedFrame, true);
    }

    void OnPerkEntryLocked()
    {
        foreach (Image img in enableOnActive)
        {
            img.enabled = false;
        }
        percentage.color = disabledPercentageColor;
        titleLabel.SetVerticalGradient(DeselectedTextGradient.PrimaryColor, DeselectedTextGradient.SecondaryColor);
        button.SetTargetGraphicsSprite(normalFrame, true);
    }
    #endregion Unlock Functions

    #region UI Functions
    /// <summary>
    /// Public so the list can simulate a press by passing Pressed. Any other state changes nothing.
    /// </summary>
    public void OnSelectionStateChanged(ButtonSelectionState newSelectionState)
    {
        switch (newSelectionState)
        {
            case ButtonSelectionState.Highlighted:
                // set frame to highlighted press if not activated
                if (!Activated)
                    button.SetTargetGraphicsSprite(hoverFrame, true);
                break;
            case ButtonSelectionState.Normal:
                if (!Activated)
                    button.SetTargetGraphicsSprite(normalFrame, true);
                break;
            // Each press flips the unlock state, so pressing twice returns the perk to where it
            // started.
            case ButtonSelectionState.Pressed:
                OnPerkEntryPressed();
                break;
        }
    }
    #endregion UI Functions

    /// <summary>
    /// Serializable so both gradient colour pairs can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class TMPVerticalGradient
    {
        [SerializeField] public Color PrimaryColor;
        [SerializeField] public Color SecondaryColor;
    }

}
