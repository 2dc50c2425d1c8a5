/*
 * Detects whether a mesh's surface touches other colliders, from the outside or the inside.
 * Recalculate takes the mesh from a child MeshCollider and sizes one midpoint and one normal per
 * triangle. FixedUpdate runs only on throttled steps. It recomputes each triangle's world-space
 * midpoint and edge-cross normal, then casts 5 mm rays outward and inward. Hits on layers other
 * than IngredientAreaTrigger set OutsideCollision (and Target) or InsideCollision. Both flags are
 * reset at each check and hold their values between checks.
 */
using UnityEngine;
using LanleTix;

#pragma warning disable 0618
#pragma warning disable 0109
/// <summary>
/// 
///     Class to handle collisions between hologram and cauldron.
/// 
/// </summary>
public class HologramTriggerDetector : MonoBehaviour
{

    public bool InsideCollision = false;
    public bool OutsideCollision = false;

    private Vector3[] faceMidPoints;
    private Vector3[] faceNormals;

    public Mesh mesh;
    public bool GetMeshViaProductPart;
    MeshCollider mc;

    public Transform Parent;
    RaycastHit rch;

    public GameObject Target;

    /// <summary>
    /// Skips the first five physics steps and is reset to 10 after each check. After that, checks
    /// run on every eleventh fixed step.
    /// </summary>
    private int FrameBlocker = 5;

    void Start()
    {
        Recalculate();
    }

    [ContextMenu("Recalculate")]
    public void Recalculate()
    {
        // The mesh is looked up only when none is assigned. GetMeshViaProductPart decides whether
        // Parent becomes the found collider's transform or this transform, which sets the space
        // the vertices are read in.
        if (mesh == null)
        {
            if (GetMeshViaProductPart)
            {
                mc = GetComponentInChildren<MeshCollider>();
                Parent = mc.gameObject.transform;
                mesh = mc.sharedMesh;
            }
            else
            {
                Parent = transform;
                mesh = GetComponentInChildren<MeshCollider>().sharedMesh;

            }
        }

        // The triangles array holds three indices per face, so 36 indices give 12 entries.
        faceMidPoints = new Vector3[mesh.triangles.Length / 3];
        faceNormals = new Vector3[mesh.triangles.Length / 3];

        for (int i = 0; i < mesh.triangles.Length; i += 3)
        {
            //average mid point
            faceMidPoints[i / 3] = (
                  mesh.vertices[mesh.triangles[i]] +
                  mesh.vertices[mesh.triangles[i + 1]] +
                  mesh.vertices[mesh.triangles[i + 2]]
                ) / 3;
            //average normals
            faceNormals[i / 3] = (
                  mesh.normals[mesh.triangles[i]] +
                  mesh.normals[mesh.triangles[i + 1]] +
                  mesh.normals[mesh.triangles[i + 2]]
                ) / 3;
        }
    }

    private void FixedUpdate()
    {
        if(FrameBlocker > 0)
        {
            FrameBlocker--;
            return;
        }

        OutsideCollision = false;
        InsideCollision = false;

        //calculate new positions
        for (int i = 0; i < mesh.triangles.Length; i += 3)
        {

            //mid point
            faceMidPoints[i / 3] = (
                    GetVertexWorldPosition(mesh.vertices[mesh.triangles[i]], Parent) +
                    GetVertexWorldPosition(mesh.vertices[mesh.triangles[i + 1]], Parent) +
                    GetVertexWorldPosition(mesh.vertices[mesh.triangles[i + 2]], Parent)
                    ) / 3;
            //orientation - not normalized - normally poitining away from surface
            faceNormals[i / 3] = Vector3.Cross(
                this.GetVertexWorldPosition(mesh.vertices[mesh.triangles[i + 1]], Parent) - this.GetVertexWorldPosition(mesh.vertices[mesh.triangles[i]], Parent),
                this.GetVertexWorldPosition(mesh.vertices[mesh.triangles[i + 2]], Parent) - this.GetVertexWorldPosition(mesh.vertices[mesh.triangles[i]], Parent));
        }

        for (int i = 0; i < faceMidPoints.Length; i++)
        {

            // Any hit outside the IngredientAreaTrigger layer counts. Target keeps the last such
            // hit in the loop and is not cleared when nothing is hit.
            if (Physics.Raycast(faceMidPoints[i], faceNormals[i].normalized, out rch, 0.005f))
            {
                if (rch.collider.gameObject.layer != LayerMask.NameToLayer("IngredientAreaTrigger")) {
                    OutsideCollision = true;
                    Target = rch.collider.gameObject;
                }
            }
            Debug.DrawRay(faceMidPoints[i], faceNormals[i].normalized * 0.005f);


            // The inward ray uses the same 5 mm length, and IngredientAreaTrigger hits are skipped
            // here as well.
            if (Physics.Raycast(faceMidPoints[i], -faceNormals[i].normalized, out rch, 0.005f))
            {
                if (rch.collider.gameObject.layer == LayerMask.NameToLayer("IngredientAreaTrigger"))
                {
                    continue;
                }
                InsideCollision = true;

            }
        }

        FrameBlocker = 10;
    }

    public Vector3 GetVertexWorldPosition(Vector3 vertex, Transform owner)
    {
        // MultiplyPoint3x4 applies the owner's position, rotation and scale to the local vertex.
        return owner.localToWorldMatrix.MultiplyPoint3x4(vertex);
    }

    /// <summary>
    /// Draws each face's outward (white) and inward (red) probe at 1 cm, twice the raycast length.
    /// Nothing is drawn until Recalculate has filled the arrays.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (faceMidPoints == null || faceNormals == null)
        {
            return;
        }

        Gizmos.color = Color.white;
        for (int i = 0; i < faceMidPoints.Length; i++)
        {
            Gizmos.DrawRay(faceMidPoints[i], faceNormals[i].normalized * 0.01f);
        }

        Gizmos.color = Color.red;
        for (int i = 0; i < faceMidPoints.Length; i++)
        {
            Gizmos.DrawRay(faceMidPoints[i], -faceNormals[i].normalized * 0.01f);
        }
    }

}
