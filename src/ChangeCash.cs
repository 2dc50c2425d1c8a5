/*
 * Reads a cash amount from the event and applies it as profit during Initialize, so the action is
 * finished before its first update.
 */
using WI;
public class ChangeCash : BaseCsimEventAction
{
    public float F_CashMod;

    public override void Initialize(CsimEventAction cEvent)
    {
        F_CashMod = cEvent.GetFloatPropertyValue("F_CashMod");
        EndAction();
    }

    public override void EndAction()
    {
        PlayerStats.Me.ChangeCash(F_CashMod, PlayerStats.CashType.PROFIT);
        IsFinished = true;
    }
}
