/*
 * Stores a door's rigidbody kinematic flag and open state alongside the switch data, and hands
 * both back to Door.AfterLoad after loading.
 */
using UnityEngine;

public class DoorSave : SwitchSave
{
    public bool kinematicDoor;
    public bool IsOpened;

    public override SwitchSave Set(Switch sw)
    {
        base.Set(sw);
        Door door = (Door)(sw);

        // A door that is inactive in the hierarchy produces null instead of a save object.
        if (!door.gameObject.activeInHierarchy)
        {
            return null;
        }
        
        if (door != null)
        {
            if (door.doorRigidbody != null)
            {
                kinematicDoor = door.doorRigidbody.isKinematic;
            }

            IsOpened = door.IsDoorOpened;
        }

        return this;
    }

  

    protected override void AfterLoadSwitch(Switch sw)
    {
        // Because this is an exact type comparison, only plain Door instances are restored and
        // subclasses of Door are skipped.
        if (sw.GetType() != typeof(Door))
            return;

        Door door = (Door)(sw);

        door.AfterLoad(kinematicDoor, IsOpened);
    }
}
