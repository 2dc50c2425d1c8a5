using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class ClippableObject : MonoBehaviour
{
    public Transform firstPlane;//planes used to clip the object
    public Transform secondPlane;
    public Transform thirdPlane;

    private Material mat;//material instance of this mesh

    void Awake()
    {
        //create new material with this clipping shader and set it as global material for this mesh
        mat = new Material(Shader.Find("Custom/ClippableObjectShader"));
        // Assigning .material gives this renderer its own instance, so each object clips with its
        // own planes.
        GetComponent<Renderer>().material = mat;
    }

    // Update is called once per frame
    public void Update()
    {
        //update data about planes position and rotation (normal in localspace of the first plane)
        //plane 1
        if (mat != null && firstPlane != null && secondPlane != null && thirdPlane != null)
        {
            // Nothing is sent until all three planes are assigned. Positions are in world space,
            // and each normal is the plane's local up rotated into world space.
            mat.SetVector("_planePos", firstPlane.position);
            mat.SetVector("_planeNorm", firstPlane.rotation * Vector3.up);
            //plane 2
            mat.SetVector("_planePos2", secondPlane.position);
            mat.SetVector("_planeNorm2", secondPlane.rotation * Vector3.up);
            //plane 3
            mat.SetVector("_planePos3", thirdPlane.position);
            mat.SetVector("_planeNorm3", thirdPlane.rotation * Vector3.up);
        }
    }
}
