/*
 * Holds six Switch references set in the Inspector; its Update does nothing.
 */
using UnityEngine;

public class TrashSettings : MonoBehaviour
{
    public Switch l0, l1, granary, l2, l3, lmain;

    void Update()
    {
        
    }
}
