/*
 * Destroys its game object Lifetime seconds after Start, using a delayed Kill call.
 */
using UnityEngine;

public class SparksExecutioner : MonoBehaviour
{
    public float Lifetime = 1f;

    void Start()
    {
        Invoke("Kill", Lifetime);
    }

    void Kill()
    {
        Destroy(this.gameObject);
    }
}
