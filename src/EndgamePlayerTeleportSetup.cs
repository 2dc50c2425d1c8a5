/*
 * Exposes this object's world position and rotation as a teleport destination.
 */
using UnityEngine;

public class EndgamePlayerTeleportSetup : MonoBehaviour
{
    public Vector3 TeleportPosition => transform.position;

    public Quaternion TeleportRotation => transform.rotation;
}
