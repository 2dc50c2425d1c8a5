/*
 * When the plate counter reports that no plate can be taken, ends play: it shows the bankrupt
 * animation, unlocks the "BUNKRUPT" achievement and locks kitchen input.
 */
using UnityEngine;
using BC.GamingPlatforms;
using CS.GUI;

public class BankruptManager : LanleTix.TemporalSingleton<BankruptManager>
{
    public void CheckConditionsAndExecute()
    {
        if (!PlateCounter.Me.IsPossibleToTakePlate())
        {
            ExecuteBankrupt();
        }
    }

    private void ExecuteBankrupt()
    {
        BankruptAnimation.Me.Appear(null);
        GamingPlatformManager.StatsAchievements.UnlockAchievement("BUNKRUPT");
        Game.KitchenServices.KitchenInput.IsLocked = true;
    }
}
