
/// <summary>
/// Event action holding a workstand reference, with no behaviour of its own.
/// </summary>
public class DisableWorkstand : BaseCsimEventAction
{
    public WorkStand workstandToDisable;
}
