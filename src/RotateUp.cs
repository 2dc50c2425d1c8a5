/*
 * Each frame, re-aims along its previous forward using world up, removing roll.
 */
using UnityEngine;
using LanleTix;

public class RotateUp : MonoBehaviour
{
    private void Update()
    {
        Vector3 prevDir = transform.forward;
        transform.up = Vector3.up;
        transform.forward = prevDir;
    }
}
