/*
 * Clears temperatureReduction on a collider's MovablePhysics while it is inside this trigger and
 * sets it again on exit; GameObjects without that component are ignored.
 */
using UnityEngine;

public class HeatRetainingTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider collider)
    {
        SetTemperatureReduction(false, collider.gameObject);
    }

    private void OnTriggerExit(Collider collider)
    {
        SetTemperatureReduction(true, collider.gameObject);
    }

    private void SetTemperatureReduction(bool value, GameObject gameObject)
    {
        var movablePhysics = gameObject.GetComponent<MovablePhysics>();

        if (movablePhysics != null)
        {
            movablePhysics.temperatureReduction = value;
        }
    }
}
