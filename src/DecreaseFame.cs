/*
 * Sets fame to a percentage of the current level's minimum fame when initialized.
 */
using UnityEngine;
using WI;

public class DecreaseFame : BaseCsimEventAction
{
    public float F_FamePercantage;

    public override void Initialize(CsimEventAction cEvent)
    {
        F_FamePercantage = cEvent.GetFloatPropertyValue("F_FamePercantage");
        EndAction();
    }

    public override void EndAction()
    {
        // Fame is assigned, not adjusted: a minFame of 500 at 40 percent gives exactly 200.
        PlayerStats.Me.fame = Mathf.FloorToInt(Constants.Me.GetFameLevelInfo(PlayerStats.Me.fameLevel).minFame * (F_FamePercantage / 100f));
    }
}
