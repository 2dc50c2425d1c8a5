/*
 * Destroys its GameObject TimeToDestroy seconds after Start, two by default.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float TimeToDestroy = 2;

    void Start()
    {
        Destroy(gameObject, TimeToDestroy);
    }
}
