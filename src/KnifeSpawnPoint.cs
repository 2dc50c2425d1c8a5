/*
 * Spawn point that, after the usual registration, makes the registered movable's rigidbody
 * kinematic through IsKinematicExtended.
 */
using LanleTix;

public class KnifeSpawnPoint : SpawnPoint
{
    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
    {
        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
        toRegister.gameObject.GetComponent<MovablePhysics>().MoveRigidbody.IsKinematicExtended(true);
    }
}
