/*
 * Trigger volume that calls door.Auto with the opened flag when the door's own collider enters it.
 * Editor context menu entries copy the door's id into DoorId, either for this instance or for
 * every instance.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class DoorAutoclose : MonoBehaviour
{
    public Collider doorCollider;
    public Door door;
    public bool opened;
    public int DoorId;

    private void OnTriggerEnter(Collider c)
    {
        if(c == doorCollider)
        {
            door.Auto(opened);
        }
    }

    private void Reset()
    {
        // Reset runs when the component is added or reset in the editor, and shrinks the required
        // box to a 5 cm cube.
        GetComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.05f);
        FindNeededReferences();
    }

    [ContextMenu("Set ID")]
    public void SetDoorID()
    {
        if(door != null)
        {
            DoorId = door.id;
        }
    }

    [ContextMenu("Set All IDs")]
    public void SetIdsAll()
    {
        // FindObjectsOfTypeAll also returns inactive objects and loaded assets such as prefabs, so
        // their DoorId is updated too; entries with no door are left unchanged.
        var autocloses = Resources.FindObjectsOfTypeAll<DoorAutoclose>();
        foreach (var auto in autocloses)
        {
            auto.SetDoorID();
        }
    }

    [ContextMenu("FindDoorAndCollider")]
    public void FindNeededReferences()
    {
    }
}
