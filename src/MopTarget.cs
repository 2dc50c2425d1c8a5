/*
 * Registers the object with the kitchen object container on Awake and unregisters it on destroy,
 * skipping both when the services are absent.
 */
using UnityEngine;

public class MopTarget : MonoBehaviour
{
    void Awake()
    {
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
    }

    public virtual void OnDestroy()
    {
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
    }
}
