/*
 * Each frame, orbits the object around the world Y axis through the origin at AngularSpeed degrees
 * per second, then snaps it onto the surface below.
 */
using UnityEngine;

public class SimpleMove : MonoBehaviour
{
    public float AngularSpeed = 1f;

    void Update()
    {
        transform.RotateAround(Vector3.zero, Vector3.up, Time.deltaTime * AngularSpeed);
        RaycastHit hit;

        if (Physics.Raycast(new Ray(transform.position + Vector3.up, Vector3.down), out hit))
            transform.position = hit.point;
    }
}
