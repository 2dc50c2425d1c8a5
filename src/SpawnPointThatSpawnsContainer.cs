
/// <summary>
/// Spawn point that, on Start, asks the kitchen object factory to create the container idToCreate
/// at itself, with all three flags false.
/// </summary>
public class SpawnPointThatSpawnsContainer : SpawnPoint
{
    public int idToCreate;
    
    public override void Start()
    {
        base.Start();
        
        Game.KitchenServices.ObjectsFactory.CreateContainer(idToCreate, this, false, false, false); 
    }
}
