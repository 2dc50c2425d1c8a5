/*
 * Tracks whether a collider tagged "Player" is inside this object's trigger. The flag is set on
 * enter and cleared on exit.
 */
using UnityEngine;

public class PlayerTrigger : MonoBehaviour
{
    public bool InTrigger { get; private set; }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            InTrigger = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            InTrigger = false;
        }
    }
}
