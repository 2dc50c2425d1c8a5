/// <summary>
/// Repair hook for a studio accessory. On repair start and on repair end it runs the base handling
/// and then returns the sibling StudioAccessories component to its start state. It registers with
/// the kitchen object container for as long as it exists.
/// </summary>
public class StudioAccessoriesDestructable : DestructibleComponent, IDestructible
{
    private StudioAccessories studioAccessories;

    protected override void Awake()
    {
        base.Awake();
        
        studioAccessories = GetComponent<StudioAccessories>();
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
    }

    void OnDestroy() {
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
    }

    public void Destruct()
    {        
    }

    public override void OnRepairStart()
    {
        base.OnRepairStart();
        studioAccessories.ReturnToStart();
    }

    public override void OnRepairEnd()
    {
        base.OnRepairEnd();
        studioAccessories.ReturnToStart();
    }

}
