/*
 * Moves any object with a Mop component that enters this trigger to the position of positionToSet.
 */
using UnityEngine;

public class MopTeleporter : MonoBehaviour
{

    [SerializeField]
    Transform positionToSet;
    void OnTriggerEnter(Collider other)
    {
        // Only a Mop on the entering collider's own GameObject counts, not one on a parent.
        if(other.gameObject.GetComponent<Mop>()!=null)
        {
            other.gameObject.transform.position = this.positionToSet.position;
        }
    }
}
