/// <summary>
/// Registers movables through the base spawn point, then clears spawn and IsBusy, so the point
/// never stays occupied.
/// </summary>
public class ObjectsLauncherSpawnPoint : SpawnPoint
{
	public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
	{
		base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
		spawn = null;
		IsBusy = false;
	}
}
