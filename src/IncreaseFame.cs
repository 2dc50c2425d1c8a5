/*
 * On initialize, recomputes the fame level from current fame. If it differs from the stored level,
 * the level is changed and fame is set to a percentage of the next level's minimum.
 */
using UnityEngine;
using WI;

public class IncreaseFame : BaseCsimEventAction
{
    public float F_FamePercantage;

    public override void Initialize(CsimEventAction cEvent)
    {
        F_FamePercantage = cEvent.GetFloatPropertyValue("F_FamePercantage");
        EndAction();
    }

    public override void EndAction()
    {
        int fameLevel = PlayerStats.Me.fameLevel;
        int fameLevelNumber = Constants.Me.GetFameLevelNumber(PlayerStats.Me.fame);
        if (fameLevelNumber != fameLevel)
        {
            FameInfo fameLevelInfo = Constants.Me.GetFameLevelInfo(fameLevelNumber);
            PlayerStats.Me.ChangeFameLevel(fameLevelInfo);
            // Example: a next-level minFame of 1000 at 25 percent sets fame to 250.
            PlayerStats.Me.fame = Mathf.FloorToInt(Constants.Me.GetFameLevelInfo(fameLevelNumber + 1).minFame * (F_FamePercantage / 100f));
        }
        if (fameLevelNumber > fameLevel)
        {
            Debug.Log("LEVEL UP: " + PlayerStats.Me.fameLevel);
        }
        IsFinished = true;
    }
}
