/// <summary>
/// Movable control surface whose save data is produced through InSceneDummyMovableSave.Set.
/// </summary>
public class ControlSurfaceMovable : DummyMovable
{
    public override MovableSave SaveMovable()
    {
        return InSceneDummyMovableSave.Set(this);
    }
}
