/*
 * Passes a movable on to the base spawn handling only when it is a BakingCakeTray and the actions
 * manager predicts no collision for the player's active movable.
 */
using Baking;
using Configuration;
using JetBrains.Annotations;
using UnityEngine;

public class RackCartSpawnPoint : SpawnPoint
{
    protected override void DetermineWhatToDoWithMovable(IMovable movable, OnMoveEndCallback callback)
    {
        var collision = false;
        if (movable is BakingCakeTray)
        {
            LanleTix.Singleton<ActionsManager>.Me.PredictCollision(Player.Me.ActiveMovable, this, value => collision = value);

            // collision is read right after the call, so only a callback that runs before
            // PredictCollision returns can change it; otherwise it is still false.
            if (!collision)
                base.DetermineWhatToDoWithMovable(movable, callback);
        }
    }
}
