using UnityEngine;

/// <summary>
/// Sets the fade limit of a FadeInOutShaderFloat on this object from the size of the parent's mesh.
/// </summary>
public class IceOffsetBehaviour : MonoBehaviour
{
    void Start()
    {
        FadeInOutShaderFloat fios = gameObject.GetComponent<FadeInOutShaderFloat>();
        if (fios == null)
        {
            return;
        }

        Transform target = gameObject.transform.parent.transform;
        SkinnedMeshRenderer smr = target.GetComponent<SkinnedMeshRenderer>();
        Mesh mesh;

        // A skinned mesh takes precedence over a MeshFilter. With neither, MaxFloat keeps its
        // default.
        if (smr != null)
            mesh = smr.sharedMesh;
        else
        {
            MeshFilter mf = target.GetComponent<MeshFilter>();
            if (mf == null)
                return;
            mesh = mf.sharedMesh;
        }

        if (!mesh.isReadable)
        {
            fios.MaxFloat = 0;
            return; // can't read the mesh
        }

        // Attempt to determine the size of the object
        int triangleCount = mesh.triangles.Length;

        if (triangleCount >= 1000)
        { // big, always disappear
          // leave default
        }
        else if (triangleCount > 500)
        { // medium, delayed disappear

            // Maps counts from 501 to 999 onto about 0.001 to 0.499. For example, 750 gives 0.25.
            fios.MaxFloat = (triangleCount / 1000.0f) - 0.5f;
        }
        else
        { // small, almost immediate disappear
            fios.MaxFloat = 0;
        }
    }

    void Update()
    {

    }
}
