/*
 * Rotates by axis times speed degrees per real second in local space, ignoring time scale.
 */
using UnityEngine;

public class RotateAroundAxis : MonoBehaviour
{
    [SerializeField] private float speed = 20f;
    [SerializeField] private Vector3 axis;

    private void Update()
    {
        transform.Rotate(axis * (speed * Time.unscaledDeltaTime), Space.Self);    
    }
}
