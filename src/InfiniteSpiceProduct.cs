/*
 * Spice product whose AddingReady is always false, with optional seasoning modes taken from a
 * serialized list. Each mode chooses an animator trigger, the quantity per spawned sphere and its
 * hint localization keys. Modes are cycled forwards or backwards with wraparound, stepping over
 * modes marked to be ignored, or set directly by index. The current mode is the shared state that
 * every switch, hint query and spawn amount reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InfiniteSpiceProduct : InfiniteProduct
{
    [Header("[ Seasoning Modes Setup ]")]
    [SerializeField]
    private bool isSeasoningModesEnabled;
    [SerializeField]
    private Animator seasoningModesAnimator;
    [SerializeField]
    private List<SeasoningModeData> seasoningModeDataCollection;
    [SerializeField]
    private float velocityToCheck = 150f;

    public override bool AddingReady => false;
    public bool IsSeasoningModesEnabled => isSeasoningModesEnabled;
    private SeasoningModeData CurrentSeasoningModeData { get; set; }
    /// <summary>
    /// Amount handed to StartAddAmount per sphere; 1 unless a seasoning mode sets it.
    /// </summary>
    public float OverriddenSpawnQuantity { get; private set; }

    public override void Awake()
    {
        base.Awake();

        OverriddenSpawnQuantity = 1f;

        if (isSeasoningModesEnabled)
        {
            // Starts on the entry marked as default, or on the first entry if none is marked.
            SwitchToSeasoningMode(seasoningModeDataCollection?.Find(x => x.IsDefaultMode) ?? seasoningModeDataCollection?.FirstOrDefault());
        }
    }

    /// <summary>
    /// Stats are created on demand by OnCreate(null), so the mass can be asked for before the
    /// product has been set up; mass equals the quantity.
    /// </summary>
    public override float GetMass()
    {
        if (stats == null)
        {
            OnCreate(null);
        }

        return stats.quantity;
    }

    public override void StartAddAmount(float quantityPerSphere)
    {
        StartAddAmount(quantityPerSphere, OverriddenSpawnQuantity);
    }

    public override bool OverrideContextUseHint()
    {
        return isSeasoningModesEnabled;
    }

    public override string GetContextUseHintLocalizationKey()
    {
        // Without a current mode the base class hint key is used.
        return CurrentSeasoningModeData?.UseInContextHintLocalizationKey ?? base.GetContextUseHintLocalizationKey();
    }

    public void SwitchToDefaultSeasoningMode()
    {
        SwitchToSeasoningMode(seasoningModeDataCollection.Find(x => x.IsDefaultMode));
    }

    /// <summary>
    /// Looks forward from the current mode with wraparound, never returning the current one: with 3
    /// modes and current index 2 it checks 0, then 1. The empty string means no other mode can be
    /// switched to.
    /// </summary>
    public string GetNextSeasoningModeHintLocalizationKey()
    {
        int currentIndex = seasoningModeDataCollection.IndexOf(CurrentSeasoningModeData);

        for (int index = 1; index < seasoningModeDataCollection.Count; index++)
        {
            int wrappedIndex = (currentIndex + index) % seasoningModeDataCollection.Count;

            if (seasoningModeDataCollection[wrappedIndex].IgnoreInSwitchingModes == false)
            {
                return seasoningModeDataCollection[wrappedIndex].ModeSwitchHintLocalizationKey;
            }
        }

        return string.Empty;
    }

    public int GetCurrentSeasoningIndex()
    {
        return seasoningModeDataCollection.IndexOf(CurrentSeasoningModeData);
    }

    /// <summary>
    /// Indexes outside the list are ignored, and a null entry at a valid index falls back to the
    /// first mode.
    /// </summary>
    public void SetSeasoningIndex(int desiredIndex)
    {
        if (seasoningModeDataCollection == null || desiredIndex < 0 || seasoningModeDataCollection.Count <= desiredIndex)
        {
            return;
        }

        CurrentSeasoningModeData = seasoningModeDataCollection[desiredIndex];

        if (CurrentSeasoningModeData == null)
        {
            SwitchToSeasoningMode(seasoningModeDataCollection.First());
            return;
        }

        SwitchToSeasoningMode(seasoningModeDataCollection[desiredIndex]);
    }

    public void SwitchToNextSeasoningMode()
    {
        if (seasoningModeDataCollection.Count < 1)
        {
            return;
        }

        // With no current mode the first mode is applied and the step below still runs, so the
        // switch ends on the mode after the first one.
        if (CurrentSeasoningModeData == null)
        {
            SwitchToSeasoningMode(seasoningModeDataCollection.First());
        }

        int index = seasoningModeDataCollection.IndexOf(CurrentSeasoningModeData) + 1;
        index = index % seasoningModeDataCollection.Count;

        // An ignored mode becomes current without firing its trigger and the method recurses to
        // step past it: with modes A, B (ignored), C and current A, the result is C.
        if (seasoningModeDataCollection[index].IgnoreInSwitchingModes)
        {
            CurrentSeasoningModeData = seasoningModeDataCollection[index];
            SwitchToNextSeasoningMode();
            return;
        }

        SwitchToSeasoningMode(seasoningModeDataCollection[index]);
    }

    public void SwitchToPreviousSeasoningMode()
    {
        if (seasoningModeDataCollection.Count < 1)
        {
            return;
        }

        if (CurrentSeasoningModeData == null)
        {
            SwitchToSeasoningMode(seasoningModeDataCollection.First());
        }

        int index = seasoningModeDataCollection.IndexOf(CurrentSeasoningModeData) - 1;
        // Stepping back from index 0 wraps to the last mode.
        index = index < 0 ? seasoningModeDataCollection.Count - 1 : index;

        if (seasoningModeDataCollection[index].IgnoreInSwitchingModes)
        {
            CurrentSeasoningModeData = seasoningModeDataCollection[index];
            SwitchToPreviousSeasoningMode();
            return;
        }

        SwitchToSeasoningMode(seasoningModeDataCollection[index]);
    }

    private void SwitchToSeasoningMode(SeasoningModeData seasoningModeData)
    {
        if (seasoningModeData == null)
        {
            return;
        }

        // Every mode trigger is reset before the new one is set so that no earlier trigger stays
        // pending; with no animator only the data changes.
        seasoningModeDataCollection.ForEach(x => seasoningModesAnimator?.ResetTrigger(x.ModeSwitchTriggerName));
        seasoningModesAnimator?.SetTrigger(seasoningModeData.ModeSwitchTriggerName);
        CurrentSeasoningModeData = seasoningModeData;
        OverriddenSpawnQuantity = CurrentSeasoningModeData.OverriddenSpawnQuantity;
        // The inherited quantityPerSphere is updated as well, so spawning uses the mode's amount.
        quantityPerSphere = CurrentSeasoningModeData.OverriddenSpawnQuantity;
    }

    public override ISavePack SaveYourself()
    {
        return new InfiniteSpiceProductSave().Set(this);
    }

    /// <summary>
    /// Settings of one seasoning mode as set up in the inspector.
    /// </summary>
    [Serializable]
    private class SeasoningModeData
    {
        [SerializeField]
        private bool isDefaultMode;
        [SerializeField]
        private bool ignoreInSwitchingModes;
        [SerializeField]
        private float overriddenSpawnQuantity;
        [SerializeField]
        private string modeSwitchTriggerName;
        [SerializeField]
        private string modeSwitchHintLocalizationKey;
        [SerializeField]
        private string useInContextHintLocalizationKey;

        public bool IsDefaultMode => isDefaultMode;
        public bool IgnoreInSwitchingModes => ignoreInSwitchingModes;
        public float OverriddenSpawnQuantity => overriddenSpawnQuantity;
        public string ModeSwitchTriggerName => modeSwitchTriggerName;
        public string ModeSwitchHintLocalizationKey => modeSwitchHintLocalizationKey;
        public string UseInContextHintLocalizationKey => useInContextHintLocalizationKey;
    }
}
