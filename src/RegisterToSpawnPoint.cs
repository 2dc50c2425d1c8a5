/*
 * On Start, moves this object's IMovable to spawnPoint and registers it there when the move ends;
 * the component removes itself whether or not a move starts.
 */
using UnityEngine;
using LanleTix;

public class RegisterToSpawnPoint : MonoBehaviour
{
    public SpawnPoint spawnPoint;

    public virtual void Start()
    {
        var movable = GetComponent<IMovable>();
        Register(movable);
    }

    protected void Register(IMovable movable)
    {
        if (spawnPoint != null && movable != null)
        {
            ActionsManager.Me.Move(movable, spawnPoint, () =>
            {
                spawnPoint.RegisterMovable(movable, false, false, false, false);
            });
        }

        Destroy(this);
    }
}
