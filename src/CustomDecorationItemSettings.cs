/*
 * Per-item hologram settings for a decoration: whether a box collider with a custom size and pivot
 * replaces the mesh collider. In the editor the box is drawn as a wire gizmo in the object's
 * rotated space. A context-menu command derives the size and pivot from a child collider.
 */
using UnityEngine;

public class CustomDecorationItemSettings : MonoBehaviour
{
    [Header("Hologram")] 
    [SerializeField] private bool useBoxColliderInsteadMeshCollider = false;
    [SerializeField] private Vector3 customBoxSize;
    [SerializeField] private Vector3 customBoxPivot;

    public bool UseBoxColliderInsteadMeshCollider => useBoxColliderInsteadMeshCollider;
    public Vector3 CustomBoxSize => customBoxSize;
    public Vector3 CustomBoxPivot => customBoxPivot;

    protected virtual void OnDrawGizmos()
    {
        if (UseBoxColliderInsteadMeshCollider)
        {
            var oldMatrix = Gizmos.matrix;
            // The matrix uses the object's position and rotation but unit scale, so the size is
            // drawn unscaled around the local pivot. The old matrix is restored afterward, so
            // later gizmos are unaffected.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);

            Gizmos.DrawWireCube(CustomBoxPivot, CustomBoxSize);
            Gizmos.matrix = oldMatrix;
        }
    }

    [ContextMenu("SetupBasedOnHighestPlacesCollider")]
    void SetupBasedOnHighestPlacesCollider()
    {
        Collider[] colliders = GetComponentsInChildren<Collider>();


        Collider highestCollider = null;
        foreach (var collider in colliders)
        {
            // Picks the collider whose bounds bottom is highest (largest min.y); on a tie the
            // earlier collider is kept. If there are no colliders, the settings stay unchanged.
            if (highestCollider == null || collider.bounds.min.y > highestCollider.bounds.min.y)
            {
                highestCollider = collider;
            }
        }

        if (highestCollider != null)
        {
            // The size is the world-aligned bounds size in world units. The pivot is converted
            // into local space, including the object's scale.
            customBoxSize = highestCollider.bounds.size;
            customBoxPivot = transform.InverseTransformPoint(highestCollider.bounds.center);
        }
    }
}
