using NORBEFEN.KitchenServices;

public class DisableWorkstand : BaseCsimEventAction
{
    public WorkStand workstandToDisable;
}
