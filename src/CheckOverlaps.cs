/*
 * Pushes objects touching this one away from the main camera at five units per second, along a
 * direction fixed when contact begins.
 */
using UnityEngine;

public class CheckOverlaps : MonoBehaviour
{
    Collider _collider;
    Vector3 _direction;

    void Awake()
    {
        _collider = GetComponent<Collider>();
    }

    void OnCollisionEnter(Collision collision)
    {
        _direction = -Camera.main.transform.forward;
    }

    void OnCollisionStay(Collision collision)
    {
        collision.gameObject.transform.Translate(_direction * Time.deltaTime * 5f, Space.World);
    }
}
