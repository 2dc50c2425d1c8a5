/*
 * Spawn point that takes only an extinguisher. Hover reacts only while the player holds an
 * inactive extinguisher that passes CheckDestination. A click puts such an extinguisher back, or
 * picks up the stored one when the player's hands are empty, each with its own sound. A stored
 * extinguisher's body is made kinematic, and it is released before the base unregisters it.
 */
using DarkTonic.MasterAudio;
using LanleTix;

public class ExtinguisherSpawnPoint : SpawnPoint {
    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true) {
        if(Player.Me.ActiveMovable is Extinguisher
            && CheckDestination(Player.Me.ActiveMovable, this, false)
            && !(Player.Me.ActiveMovable as Extinguisher).Active) {
            base.OnHover(over, beforeClick, lookForRange);
        }
    }

    public override void OnLeftClick() {
        if(Player.Me.ActiveMovable is Extinguisher) {
            if(!(Player.Me.ActiveMovable as Extinguisher).Active) {
                base.OnLeftClick();
                MasterAudio.PlaySound("ExtinguisherPut");
            }
        }
        else if(spawn != null && Player.Me.ActiveMovable == null) {
            base.OnLeftClick();
            MasterAudio.PlaySound("ExtinguisherPick");
        }
    }

    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false) {
        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
        if(toRegister.PhysicsController.MoveRigidbody != null) {
            toRegister.PhysicsController.MoveRigidbody.IsKinematicExtended(true);
        }
    }

    public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false) {
        if(what.PhysicsController.MoveRigidbody != null) {
            what.PhysicsController.MoveRigidbody.IsKinematicExtended(false);
        }
        // Physics is re-enabled before the base gives up the item.
        return base.UnregisterMovable(what, stayInHand);
    }
}
