/*
 * Outline object whose GameObject is active only while its linked door is open. It follows the
 * door's open and close events, starts hidden, and unsubscribes when destroyed.
 */
using UnityEngine;

public class SpawnPointCustomOutline : CustomOutline
{
    [SerializeField] private Door door;

    public override void Awake()
    {
        base.Awake();
        
        door.OnDoorOpen += EnableClickable;
        door.OnDoorClose += DisableClickable;

        DisableClickable();
    }

    public void OnDestroy()
    {
        door.OnDoorOpen -= EnableClickable;
        door.OnDoorClose -= DisableClickable;
    }

    void EnableClickable()
    {
        gameObject.SetActive(true);
    }
    
    void DisableClickable()
    {
        gameObject.SetActive(false);
    }
}
