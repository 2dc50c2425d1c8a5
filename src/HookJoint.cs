/*
 * On joint break, removes itself and makes its hook spawn point release the movable.
 */
using UnityEngine;

public class HookJoint : MonoBehaviour {

    public HookSpawnPoint spawnPoint;

    private void OnJointBreak(float breakForce)
    {
        Destroy(this);

        spawnPoint.UnregisterMovable();

        Debug.Log("hook joint break");
    }

}
