/*
 * Editor gizmo that draws each vertex normal of this object's or a child's mesh as a red line
 * while the object is selected. A skinned mesh renderer is preferred over a mesh filter. Both
 * lookups run only while neither has been found.
 */
using UnityEngine;

public class DrawMeshNormals : MonoBehaviour
{
    public float lineLengthMultiplier = 1f;

    private SkinnedMeshRenderer skmr;

    private MeshFilter r;

    private void OnDrawGizmosSelected()
    {
        Vector3[] vertices = null;
        Vector3[] normals = null;
        Transform transform = null;
        if (r == null && skmr == null)
        {
            skmr = GetComponentInChildren<SkinnedMeshRenderer>();
            r = GetComponentInChildren<MeshFilter>();
        }
        if (skmr != null)
        {
            // sharedMesh holds the unskinned vertices, so the lines follow the rest pose rather
            // than the animated shape.
            vertices = skmr.sharedMesh.vertices;
            normals = skmr.sharedMesh.normals;
            transform = skmr.transform;
        }
        else if (r != null)
        {
            vertices = r.sharedMesh.vertices;
            normals = r.sharedMesh.normals;
            transform = r.transform;
        }
        // Nothing is drawn when mesh data is missing or the arrays differ in length, since
        // vertices and normals are paired by index.
        if (vertices == null || normals == null || vertices.Length != normals.Length)
        {
            return;
        }
        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 vertex = vertices[i];
            Vector3 normal = normals[i];
            if (transform != null)
            {
                vertex = transform.TransformPoint(vertex);
                normal = transform.worldToLocalMatrix.transpose.MultiplyVector(normal).normalized;
            }
            // Normals are moved to world space with the inverse-transpose of the transform, matching
            // the points.
            Debug.DrawLine(vertex, vertex + normal * lineLengthMultiplier, Color.red);
        }
    }
}
