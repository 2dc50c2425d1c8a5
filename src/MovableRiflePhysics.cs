/*
 * Rifle physics that keeps the rifle's rigidbody kinematic while it is moved, held or taken off a
 * table, and dynamic only once it is placed on a table. If the rifle falls under the map, it is
 * returned to the first registered weapon holder.
 */
using System.Linq;
using UnityEngine;

public class MovableRiflePhysics : MovablePhysics
{
    public override void OnMoveStart()
    {
        MoveRigidbody.isKinematic = true;
    }

    public override void OnRegisterToTable(SpawnPoint spawnPoint)
    {
        MoveRigidbody.isKinematic = false;
    }

    public override void OnRegisterToPlayerHand(PlayerHandSpawnPoint hand)
    {
        MoveRigidbody.isKinematic = true;
    }

    public override void OnUnregisterFromTable(SpawnPoint spawnPoint)
    {
        MoveRigidbody.isKinematic = true;
    }
    
    protected override void HandleFallingUnderMap()
    {
        Shelter.WeaponHolder weaponHolder = Game.KitchenServices?.ObjectContainer?.GetObjects<Shelter.WeaponHolder>()
            .FirstOrDefault();
        if (weaponHolder != null)
        {
            Shelter.Rifle rifle = GetComponent<Shelter.Rifle>();
            
            weaponHolder.RegisterWeaponInterface(rifle);
            if (rifle.IsMoving)
            {
                rifle.IsMoving = false;
            }
            // IsMoving is cleared and the rifle is placed at the origin before MoveRifleToBase.
            // With no weapon holder found, nothing happens.
            transform.position = Vector3.zero;
            weaponHolder.MoveRifleToBase();
        }
    }
}
