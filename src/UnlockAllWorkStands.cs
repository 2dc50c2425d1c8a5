/// <summary>
/// Action initialized at construction that unlocks all kitchen stands on its first update and then
/// finishes.
/// </summary>
public class UnlockAllWorkStands : BaseCsimEventAction
{
    private UnlockAllWorkStands()
    {
        initialized = true;
    }

    public override void Update(float pTime)
    {
        if (!initialized)
        {
            return;
        }
        Game.KitchenServices.Stands.UnlockAllStands();
        IsFinished = true;
        base.Update(pTime);
    }
}
