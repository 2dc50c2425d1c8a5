/*
 * Forwards trigger contacts from a separate collider to the assigned TVDestruction. The Rigidbody
 * is searched on the entering object, its children, then its parents, and contacts without one are
 * ignored.
 */
using UnityEngine;

public class TVDestructionTrigger : MonoBehaviour
{
    public TVDestruction tvDestruction;
    private void OnTriggerEnter(Collider other)
    {
        Rigidbody thisColl = other.gameObject.GetComponent<Rigidbody>();
        if (thisColl == null)
        {
            thisColl = other.gameObject.GetComponentInChildren<Rigidbody>();
        }

        if (thisColl == null)
        {
            thisColl = other.gameObject.GetComponentInParent<Rigidbody>();
        }

        if (thisColl == null)
        {
            return;
        }
        tvDestruction.RecalculateForce(thisColl);
    }
}
