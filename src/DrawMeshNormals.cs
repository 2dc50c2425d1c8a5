using UnityEngine;

public class DrawMeshNormals : MonoBehaviour
{
    public float lineLengthMultiplier = 1f;

    private SkinnedMeshRenderer skmr;

    private MeshFilter r;

    private void OnDrawGizmosSelected()
    {
        Vector3[] array = null;
        Vector3[] array2 = null;
        Transform transform = null;
        // Looks up the renderers only while both are null, and skips the lookup when neither
        // exists; a skinned mesh wins over a plain mesh filter.
        if (r == null && skmr == null)
        {
            skmr = GetComponentInChildren<SkinnedMeshRenderer>();
            r = GetComponentInChildren<MeshFilter>();
        }
        if (skmr != null)
        {
            array = skmr.sharedMesh.vertices;
            array2 = skmr.sharedMesh.normals;
            transform = skmr.transform;
        }
        else if (r != null)
        {
            array = r.sharedMesh.vertices;
            array2 = r.sharedMesh.normals;
            transform = r.transform;
        }
        // Stops if there is no mesh or the vertex and normal counts differ, because indexing would
        // go past the end.
        if (array == null || array2 == null || array.Length != array2.Length)
        {
            return;
        }
        for (int i = 0; i < array.Length; i++)
        {
            Vector3 vector = array[i];
            Vector3 normal = array2[i];
            if (transform != null)
            {
                vector = transform.TransformPoint(vector);
                normal = transform.worldToLocalMatrix.transpose.MultiplyVector(normal).normalized;
            }
            // Normals are moved to world space with the inverse-transpose of the transform, matching
            // the points.
            Debug.DrawLine(vector, vector + normal * lineLengthMultiplier, Color.red);
        }
    }
}
