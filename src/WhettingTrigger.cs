/*
 * Trigger component that, when a collider carrying a WhettingProbe enters, reads that probe's id
 * into a local variable.
 */
using UnityEngine;

public class WhettingTrigger : MonoBehaviour
{
    public int id;
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<WhettingProbe>() != null)
        {
            int _id = other.GetComponent<WhettingProbe>().id;
        }
    }
}
