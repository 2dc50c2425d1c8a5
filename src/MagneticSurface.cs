using UnityEngine;

[RequireComponent(typeof(Collider))]
public class MagneticSurface : MonoBehaviour
{

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<Magnet>() != null)
        {
        // Parenting makes the magnet follow this surface, and kinematic mode stops physics from
        // pulling it away.
        other.gameObject.transform.SetParent(transform);
        other.gameObject.GetComponent<Rigidbody>().isKinematic = true;
        }
    }

}
