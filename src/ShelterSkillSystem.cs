/*
 * Shelter skill system with a serialized list that pairs each perk with locked, active and
 * inactive icons. It exposes these perks and icons and can mark every listed perk bought and
 * unlocked. Init waits for the baking service's day flow and then subscribes to its day-ending
 * event. That event awards perk points for the player's current tier. Destroying the singleton
 * unsubscribes if the day flow is still there.
 */
using System;
using System.Collections.Generic;
using Baking;
using UnityEngine;

public class ShelterSkillSystem : SkillSystem
{
    // -----------------------------------------------------------------
    // Custom types -> Container for List visible in baked scene!
    // -----------------------------------------------------------------
    
    [Serializable]
    class PerkShelterData
    {
        public BasicPerk TargetPerk => targetPerk;
        public Sprite LockedIcon => lockedIcon;
        public Sprite ActiveIcon => activeIcon;
        public Sprite InactiveIcon => inactiveIcon;
        
        /// <summary>
        /// Serialized perk and its three icons, exposed read-only through the getters above.
        /// </summary>
        [SerializeField] BasicPerk targetPerk;
        [SerializeField] Sprite lockedIcon;
        [SerializeField] Sprite activeIcon;
        [SerializeField] Sprite inactiveIcon;
    }
    
    [SerializeField] List<PerkShelterData> shelterPerkDataCollection;
    
    // -----------------------------------------------------------------
    // Methods
    // -----------------------------------------------------------------
    
    public static ShelterSkillSystem Me => LanleTix.TemporalSingleton<SkillSystem>.Me as ShelterSkillSystem;
    
    public List<BasicPerk> GetShelterAvailablePerks()
    {
        var perkList = new List<BasicPerk>();
        // Order and duplicates follow the serialized list.
        shelterPerkDataCollection.ForEach(x => perkList.Add(x.TargetPerk));
        return perkList;
    }
    
    public Sprite GetPerkLockedSprite(BasicPerk basicPerk)
    {
        // A perk with no entry yields null, so each icon getter returns null instead of throwing.
        var perkBakingData = FindPerkBakingData(basicPerk);
        return perkBakingData?.LockedIcon;
    }

    public Sprite GetPerkActiveSprite(BasicPerk basicPerk)
    {
        var perkBakingData = FindPerkBakingData(basicPerk);
        return perkBakingData?.ActiveIcon;
    }

    public Sprite GetPerkInactiveSprite(BasicPerk basicPerk)
    {
        var perkBakingData = FindPerkBakingData(basicPerk);
        return perkBakingData?.InactiveIcon;
    }
    
    public void UnlockAllPerks()
    {
        foreach (var perkData in shelterPerkDataCollection)
        {
            // Each perk's ID is saved as bought before the perk itself is unlocked.
            SaveBoughtPerkID(perkData.TargetPerk.ID);
            perkData.TargetPerk.Unlock();
        }
    }
    
    // -----------------------------------------------------------------
    // Additional events
    // -----------------------------------------------------------------
    
    protected override void Init()
    {
        base.Init();
        // The subscription waits until the day flow exists, polling the predicate with a zero
        // delay.
        Game.Coroutines.StartWaitForPredicate(() => Game.CurrentBakingGameService?.DayFlow != null, 
            () =>
            {
                if (Game.CurrentBakingGameService?.DayFlow != null)
                {
                    Game.CurrentBakingGameService.DayFlow.StartDayEndingProcess += HandleOnStartDayEndingProcess;
                }
            }, 0.0f);
    }
    
    protected override void OnSingletonDestroy()
    {
        base.OnSingletonDestroy();
        // If the day flow is gone by now, no unsubscription is attempted.
        if (Game.CurrentBakingGameService?.DayFlow != null)
        {
            Game.CurrentBakingGameService.DayFlow.StartDayEndingProcess -= HandleOnStartDayEndingProcess;
        }
    }

    void HandleOnStartDayEndingProcess()
    {
        // Add points for completing a day
        var perkPointsToAdd = Game.Configurations.Baking.Perks.GetPerkPointsRewardForEndOfDay(Game.Services.GetService<BakingService>().PlayerStats.CurrentTier);
        Game.Services.GetService<BakingService>().PlayerStats.ChangePerkPoints(perkPointsToAdd);
    }
    
    /// <summary>
    /// Returns the first entry whose perk matches by reference equality, or null.
    /// </summary>
    PerkShelterData FindPerkBakingData(BasicPerk basicPerk) => shelterPerkDataCollection.Find(element => element.TargetPerk == basicPerk);
}
