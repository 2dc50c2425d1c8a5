/*
 * Refuses every movable while this object's own bake tray sits at a spawn point that accepts
 * Containers_Bake, and otherwise accepts every movable without consulting the base check.
 */
using System;
using UnityEngine;

public class BakeTraySpawnPoint : SpawnPoint
{
    private IMovable bakeTray;

    public override void Awake()
    {
        base.Awake();
        bakeTray = MovableBackup.TryGetComponent<BakeTrayContainer>(gameObject, true);
    }


    protected override bool CheckMove(IMovable movable)
    {
        if (bakeTray != null && bakeTray.OwnerSpawnPoint != null && bakeTray.OwnerSpawnPoint.movableDestinations.Contains(MovableDestination.Containers_Bake))
        {
            return false;
        }

        return true;
    }
}
