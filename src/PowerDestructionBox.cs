/*
 * A trigger box that cuts power to group myID: when a body whose speed times mass exceeds
 * forceToBreak enters, it breaks that group through PowerDestruction and switches off and locks
 * PowerManager.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PowerDestructionBox : MonoBehaviour
{
    public float forceToBreak = 7f;
    public int myID;

    private void OnTriggerEnter(Collider other)
    {
        var otherRgb = other.gameObject.GetComponent<Rigidbody>();

        if (otherRgb == null)
            otherRgb = other.gameObject.GetComponentInChildren<Rigidbody>();

        if (otherRgb == null)
            otherRgb = other.gameObject.GetComponentInParent<Rigidbody>();

        if (otherRgb != null)
            RecalculateForce(otherRgb);
    }

    private void RecalculateForce(Rigidbody other)
    {
        var force = Mathf.Abs(other.velocity.magnitude * other.mass);

        // Example: 3.5 kg at 2 m/s gives exactly 7 and does nothing, while 2.1 m/s gives 7.35 and
        // breaks the group.
        if (force > forceToBreak)
        {
            PowerDestruction.Me.Set(true, myID);
            LanleTix.TemporalSingleton<PowerManager>.Me.SwitchOffAndLock();
        }
    }
}
