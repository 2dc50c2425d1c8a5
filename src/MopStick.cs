/*
 * Points the mop stick at the player's hand, or at a grabber target 0.1 units above it, every
 * physics step, and keeps a decaying oscillation measure of how much the stick's rotation changes.
 */
using UnityEngine;

public class MopStick : MonoBehaviour
{
    public GameObject lookAtTarget;
    public Mop mop;
    public bool FollowingGrabber;
    public float oscillation;
    public float speed = 3;
    Vector3 lastAngle = Vector3.zero;

    [HideInInspector]public GameObject startLookAtTarget;

    private void Awake()
    {
        startLookAtTarget = lookAtTarget;
    }

    void FixedUpdate()
    {
        // The value decays by 20% each step and then adds the angle between the previous and
        // current Euler-angle vectors. It settles towards 0 when the stick is still. The first
        // step adds nothing because lastAngle is still zero.
        oscillation *= 0.8f;
        if(lastAngle!=Vector3.zero)
        {
            oscillation += Vector3.Angle(lastAngle, transform.rotation.eulerAngles);
        }
        lastAngle = transform.rotation.eulerAngles;
        if (!FollowingGrabber)
        {
            // When not following the grabber, the look target is reset to its value from Awake.
            transform.LookAt(Player.Me.HandSpawnPoint.transform);
            lookAtTarget = startLookAtTarget;
        }
        else
            transform.LookAt(lookAtTarget.transform.position + new Vector3(0, 0.1f, 0));

    }

}
