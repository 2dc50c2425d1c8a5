/*
 * Moves the player to the fame info one level above the current one and then sets fame from level
 * thresholds. The constructor marks the action initialized, so the base Update ends it on the
 * first tick.
 */
using UnityEngine;
using WI;

public class AwardStar : BaseCsimEventAction
{
    private FameInfo newFi = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel - 1);

    private AwardStar()
    {
        initialized = true;
    }

    public override void EndAction()
    {
        FameInfo fameLevelInfo = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel + 1);
        PlayerStats.Me.ChangeFameLevel(fameLevelInfo);
        FameInfo fameLevelInfo2 = Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel + 1);
        // The second lookup runs after ChangeFameLevel, so it reflects the level that call set.
        // With minFame 100 and 200, the target is floor(100 + 20) = 120, and the argument is 120
        // minus current fame.
        PlayerStats.Me.ChangeFame(Mathf.FloorToInt(fameLevelInfo.minFame + fameLevelInfo2.minFame * 0.1f) - PlayerStats.Me.fame);
        IsFinished = true;
    }
}
