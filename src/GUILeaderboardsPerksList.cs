/*
 * Fills the leaderboards perk menu from the avaiablePerks settings and shows the total score
 * penalty for the unlocked perks. Start clears every perk in the SkillSystem, then binds the
 * existing child entries to the settings by index. It hides surplus children and skips settings
 * that have no child entry. Controller changes rebuild joystick navigation and reload the
 * descriptions. Clicks and UIAccept2 presses refresh the summary, which counts ten percent per
 * unlocked perk.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CS.GUI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

public class GUILeaderboardsPerksList : MonoBehaviour
{
    [SerializeField]
    private bool CountOverallScore = true;

    [Header("Bindings")]
    [SerializeField] private GameObject prefab;

    [Header("Bindings")]
    [SerializeField] private RectTransform parent;

    [SerializeField] private AutoLocalizedText percentSummary;

    [SerializeField] private GameObject percentParent;


    [Header("Settings")]
    [SerializeField] private Entry[] avaiablePerks = new Entry[0];

    private List<GUILeaderboardsPerkEntry> spawnedPerks = new List<GUILeaderboardsPerkEntry>();

    #region Monobehaviour Functions
    void Awake()
    {
        // Stays subscribed while the object is disabled; the handler ignores those calls, and
        // OnEnable catches up.
        Game.Input.OnControllerChanged += OnControllerChanged;
    }

    void Start()
    {
        // Resets all perks before binding, so every entry starts in the state the reset leaves.
        TemporalSingleton<SkillSystem>.Me.ResetAllPerks();

        var allExisitingEntries = new List<GUILeaderboardsPerkEntry>(GetComponentsInChildren<GUILeaderboardsPerkEntry>());
        int numOfPerks = avaiablePerks.Length;

        // Children past the configured count are hidden, so five children with three settings
        // leave two unused.
        foreach (var unusedEntry in allExisitingEntries.Skip(numOfPerks))
        {
            unusedEntry.gameObject.SetActive(false);
        }

        for (int i = 0; i < numOfPerks; i++)
        {
            var datum = avaiablePerks[i];
            // ElementAtOrDefault gives null once i passes the child count, so settings without a
            // matching child are skipped.
            var entry = allExisitingEntries.ElementAtOrDefault(i);
            if (entry == null)
                continue;

            entry.icon.sprite = datum.icon;
            entry.titleLabel.text = datum.name;

            BasicPerk perk;
            if (SkillSystem.TryGetPerkStatic(datum.perkID, out perk))
            {
                entry.perkData = perk;
            }

            if (entry.perkData != null)
                entry.desc.text = entry.perkData.GetDescription();
            // Uses the invariant culture, so a loss of 12.5 always reads "-12.5%" whatever the
            // locale.
            entry.percentage.text = "-" + datum.percentLoss.ToString(CultureInfo.InvariantCulture) + "%";

            // Runs alongside the entry's own press handling, so the summary updates after each
            // click.
            entry.button.onClick.AddListener(RefreshDebuffSummary);
            spawnedPerks.Add(entry);

            percentParent.SetActive(CountOverallScore);
        }

        OnControllerChanged(Game.Input.CurrentControllerType);
    }

    void OnControllerChanged(ControllerType controllerType)
    {
        // Skips inactive objects; OnEnable runs the handler again with the current controller
        // type.
        if (!isActiveAndEnabled)
            return;

        if (controllerType == ControllerType.Joystick)
        {
            spawnedPerks.Select(x => x.button).SetAutoNavigation();
            // Focuses the first entry so a joystick can navigate at once, and passes null when
            // there are no entries.
            EventSystem.current.SetSelectedGameObject(spawnedPerks.FirstOrDefault()?.button?.gameObject);
        }

        var allExisitingEntries = new List<GUILeaderboardsPerkEntry>(GetComponentsInChildren<GUILeaderboardsPerkEntry>());
        for (int i = 0; i < avaiablePerks.Length; i++)
        {
            var entry = allExisitingEntries.ElementAtOrDefault(i);
            if (entry != null && entry.perkData != null)
            {
                entry.desc.text = entry.perkData.GetDescription();
            }
        }
    }

    void Update()
    {
        if (Game.Input.UIAccept2.GetButtonDown())
        {
            // The keyboard-style press only reaches an entry that reports itself selected; the
            // summary refreshes even when no entry does.
            spawnedPerks.FirstOrDefault(value => value.IsSelected)?.OnSelectionStateChanged(ButtonSelectionState.Pressed);
            RefreshDebuffSummary();
        }
    }

    void OnEnable()
    {
        RefreshDebuffSummary();
        OnControllerChanged(Game.Input.CurrentControllerType);
    }
    #endregion Monobehaviour Functions

    #region Perk Functions
    private void RefreshDebuffSummary()
    {
        if (!CountOverallScore) {
            return;
        }

        if (spawnedPerks == null || percentSummary == null || TemporalSingleton<SkillSystem>.Me == null)
            return;

        // Counts a flat ten per unlocked perk, ignoring percentLoss: three unlocked perks show
        // "-30%", and zero hides the summary.
        var numLockedPerks = TemporalSingleton<SkillSystem>.Me.GetAllUnlockedPerks().Count * 10;

        if (numLockedPerks > 0)
        {
            percentParent.SetActive(true);
            percentSummary.text = "-" + numLockedPerks + "%";
        }
        else
        {
            percentParent.SetActive(false);
        }
    }
    #endregion Perk Functions

    void OnDestroy()
    {
        Game.Input.OnControllerChanged -= OnControllerChanged;
    }

    [Serializable]
    public class Entry
    {
        public string name;
        public Sprite icon;

        /// <summary>
        /// Display only: shown on the entry, but not used in the summary total.
        /// </summary>
        [Range(0, 100)] public float percentLoss;

        public int perkID;
    }
}
