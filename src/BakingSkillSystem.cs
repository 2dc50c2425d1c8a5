/*
 * Adds baking-specific perk handling. A serialized list pairs perks with icons and decides which
 * perks are offered. Prices come from configuration, and purchases spend the player's perk points.
 * At each day end it grants perk points based on the current tier. It hooks the day flow's
 * StartDayEndingProcess event once the day flow exists and unhooks it on destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BakingSkillSystem : SkillSystem
{
    /// <summary>
    /// Only perks listed here count as baking perks; GetBakingAvailablePerks filters the base list
    /// by this collection.
    /// </summary>
    [SerializeField]
    private List<BakingSkillSystem.PerkBakingData> perkBakingDataCollection;

    public static BakingSkillSystem Me => SkillSystem.Me as BakingSkillSystem;

    public Sprite GetPerkSprite(BasicPerk basicPerk)
    {
      Sprite perkIcon = this.FindPerkBakingData(basicPerk)?.PerkIcon;
      if ((object) perkIcon == null)
        perkIcon = null;
      return perkIcon;
    }

    public int GetRequiredPerkPointsForPerk(BasicPerk basicPerk)
    {
      return Game.Configurations.Baking.Perks.GetPerkPrice(basicPerk.ID);
    }

    public bool CanBuyPerk(BasicPerk basicPerk)
    {
      // A perk is affordable when points are at least its price, so with 5 points a 5-point perk
      // can be bought.
      return Game.Services.GetService<Baking.BakingService>().PlayerStats.PerkPoints >= this.GetRequiredPerkPointsForPerk(basicPerk);
    }

    public void UnlockAllPerks()
    {
      // Saves and unlocks every listed perk without spending any points.
      foreach (BakingSkillSystem.PerkBakingData perkBakingData in this.perkBakingDataCollection)
      {
        this.SaveBoughtPerkID(perkBakingData.TargetPerk.ID);
        perkBakingData.TargetPerk.Unlock();
      }
    }

    public void BuyPerk(BasicPerk basicPerk)
    {
      if (!this.CanBuyPerk(basicPerk))
        return;
      // A failed check returns before any change. Otherwise points are spent first, then the perk
      // is saved and unlocked.
      Game.Services.GetService<Baking.BakingService>().PlayerStats.SubtractPerkPoints(this.GetRequiredPerkPointsForPerk(basicPerk));
      this.SaveBoughtPerkID(basicPerk.ID);
      basicPerk.Unlock();
    }

    public List<BasicPerk> GetBakingAvailablePerks()
    {
      return this.perks.FindAll(element => this.FindPerkBakingData(element) != null);
    }

    protected override void Init()
    {
      base.Init();
      // The day flow may not exist yet when Init runs, so subscribing waits until it does. The
      // second null check covers it disappearing before the callback fires.
      Game.Coroutines.StartWaitForPredicate(() => Game.CurrentBakingGameService?.DayFlow != null, () =>
      {
        if (Game.CurrentBakingGameService?.DayFlow == null)
          return;
        Game.CurrentBakingGameService.DayFlow.StartDayEndingProcess += new Action(this.HandleOnStartDayEndingProcess);
      });
    }

    protected override void OnSingletonDestroy()
    {
      base.OnSingletonDestroy();
      if (Game.CurrentBakingGameService?.DayFlow == null)
        return;
      Game.CurrentBakingGameService.DayFlow.StartDayEndingProcess -= new Action(this.HandleOnStartDayEndingProcess);
    }

    private void HandleOnStartDayEndingProcess()
    {
      // The reward uses the tier held at the moment the day-ending process starts.
      int perkPointsRewardForEndOfDay = Game.Configurations.Baking.Perks.GetPerkPointsRewardForEndOfDay(Game.Services.GetService<Baking.BakingService>().PlayerStats.CurrentTier);
      Game.Services.GetService<Baking.BakingService>().PlayerStats.ChangePerkPoints(perkPointsRewardForEndOfDay);
    }

    private BakingSkillSystem.PerkBakingData FindPerkBakingData(BasicPerk basicPerk)
    {
      // Matches by reference and returns null for perks with no entry, which leaves GetPerkSprite
      // with no icon.
      return this.perkBakingDataCollection.Find(element => element.TargetPerk == basicPerk);
    }

    [Serializable]
    private class PerkBakingData
    {
        [SerializeField]
        private BasicPerk targetPerk;
        [SerializeField]
        private Sprite perkIcon;

        public BasicPerk TargetPerk => this.targetPerk;

        public Sprite PerkIcon => this.perkIcon;
    }
}
