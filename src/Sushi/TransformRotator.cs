using UnityEngine;

namespace Sushi
{
    /// <summary>
    /// Rotates the transform around the given axis.
    /// </summary>
    public class TransformRotator : MonoBehaviour
    {
        [SerializeField] private float rotationSpeed = 100f;
        [SerializeField] private Vector3 axis = new Vector3(1, 0, 0);

        /// <summary>
        /// Rotation is in local space and scaled by frame time, so rotationSpeed is degrees per
        /// second about axis.
        /// </summary>
        private void Update()
        {
            transform.Rotate(axis, rotationSpeed * Time.deltaTime, Space.Self);
        }
    }
}
