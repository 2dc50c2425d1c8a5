/*
 * Animates a dough mesh into a pizza over one or more phases, each blending a start mesh toward an
 * end mesh through a cloned material. BeginDoughTransformation takes the colours from the dough
 * and runs PizzaRolling on a shared coroutine runner. Each phase swaps in the start mesh and
 * uploads the end mesh's vertices and normals into GPU buffers for the material. It then drives
 * _Transformation from 0 to 1 over the phase's duration and waits for its pause. The buffers and
 * the cloned material are released when the object is destroyed.
 */
using UnityEngine;
using System.Collections;


public class PizzaTransformation : MonoBehaviour
{
    [Header("Mesh & Material")]
    [Tooltip("Dough mesh filter (should be the only mesh filter on dough object)")]
    [SerializeField]
    private MeshFilter meshFilter;
    
    [Tooltip("Dough mesh renderer (should be the only mesh renderer on dough object)")]
    [SerializeField]
    private MeshRenderer meshRenderer;
    
    [Header("Transformation Data & Debug Info")]
    [Tooltip("Material and mesh data for each transformation phase")]
    [SerializeField]
    private PizzaTransformationData_SO pizzaTransformationData;
    
    [Tooltip("[0,1] value representing transformation progress")]
    [Range(0f, 1f)]
    [SerializeField]
    private float transformation;

    [Tooltip("Value representing current transformation (in case there are many mesh states and transformations between dough and pizza)")]
    [SerializeField]
    private int phase;

    protected ComputeBuffer VertBuffer { get; set; }
    protected ComputeBuffer NormalBuffer { get; set; }

    protected Mesh MFMesh { set => meshFilter.mesh = value; }
    protected Material MRMaterial { set => meshRenderer.material = value; }
    protected Material MaterialCloneReference { get; set; }
    protected Material TransformationMaterial => pizzaTransformationData.PizzaTransformationData.TransformationMaterial;
    protected PizzaTransformationData.TransformationMeshSet[] TransformationMeshes => pizzaTransformationData.PizzaTransformationData.TransformationMeshes;
    protected PizzaTransformationData.TransformationTextureSet DoughTextures => pizzaTransformationData.PizzaTransformationData.DoughTextures;
    protected PizzaTransformationData.TransformationTextureSet PizzaTextures => pizzaTransformationData.PizzaTransformationData.PizzaTextures;

    public int ResultPizzaID => pizzaTransformationData.PizzaTransformationData.ResultPizzaID;
    public Color DoughColor { get; protected set; } = Color.black;
    public Color PizzaColor { get; protected set; } = Color.black;


    public Coroutine BeginDoughTransformation(Pizza.PizzaDough dough)
    {
        DoughColor = dough.GetDoughColor();
        PizzaColor = dough.GetPizzaColor();
        // The colours are set first because StartCoroutine runs PizzaRolling up to its first yield
        // at once, and that part already writes DoughColor into the material.
        return Game.Coroutines.StartCoroutine(PizzaRolling());
    }
    
    private IEnumerator PizzaRolling()
    {
        SetInitialBlendParams();
        float rollStartTime = Time.time;
        // Later phases start at the previous moveEndTime, so the schedule follows the planned
        // times rather than frame arrival; for example, durations 1 and 0.2 starting at t=10 give
        // rolling from 10 to 11 and waiting until 11.2, and the next phase starts at 11.2.
        float rollEndTime = rollStartTime + this.TransformationMeshes[phase].TransformationDuration;
        float moveEndTime = rollEndTime + this.TransformationMeshes[phase].WaitDuration;

        while (phase != this.TransformationMeshes.Length)
        {
            // Phase 0's mesh and buffers were already set by SetInitialBlendParams.
            if (phase > 0)
            {
                rollStartTime = moveEndTime;
                rollEndTime = rollStartTime + this.TransformationMeshes[phase].TransformationDuration;
                moveEndTime = rollEndTime + this.TransformationMeshes[phase].WaitDuration;

                SetBlendParamsForPhase(phase);
                UpdateMaterial();
            }

            while (Time.time < rollEndTime)
            {
                yield return null;
                // The yield comes first, so each value is taken at a new frame's time; InverseLerp
                // clamps, so the last step of a phase reaches exactly 1.
                float newtransformation = Mathf.InverseLerp(rollStartTime, rollEndTime, Time.time);
                UpdateTransformation(newtransformation);
            }

            while (Time.time < moveEndTime)
            {
                yield return null;
            }

            phase++;
        }
    }

    void UpdateTransformation(float newTransformationValue)
    {
        // Skips writing to the material when the value has not changed between frames.
        if (transformation != newTransformationValue)
        {
            transformation = newTransformationValue;
            UpdateMaterial();
        }
    }

    void UpdateMaterial() => MaterialCloneReference.SetFloat("_Transformation", transformation);

    void SetInitialBlendParams()
    {
        // The material is cloned so that edits here do not touch the data asset's material; the
        // clone is destroyed in OnDestroy.
        MaterialCloneReference = Instantiate(TransformationMaterial);
        MRMaterial = MaterialCloneReference;
        // phase is also reset to 0 here, so a second run starts again from the first mesh set.
        SetBlendParamsForPhase(phase = 0);
    }

    void SetMaterialDataForPhase(int phase)
    {
        // The previous phase's buffers are released before new ones replace them.
        ReleaseBuffers();
        // A stride of 12 is three 4-byte floats, one Vector3 per element; the counts come from the
        // start mesh but the data comes from the end mesh, so both meshes need matching vertex and
        // normal counts.
        VertBuffer = new ComputeBuffer(this.TransformationMeshes[phase].StartMesh.vertexCount, 12);
        NormalBuffer = new ComputeBuffer(this.TransformationMeshes[phase].StartMesh.normals.Length, 12);

        VertBuffer.SetData(this.TransformationMeshes[phase].EndMesh.vertices);
        NormalBuffer.SetData(this.TransformationMeshes[phase].EndMesh.normals);

        MaterialCloneReference.SetBuffer("_vert_", VertBuffer);
        MaterialCloneReference.SetBuffer("_normal_", NormalBuffer);
        
        // The first phase fills both texture slots with the dough set and the dough colour.
        if (phase == 0)
        {
            MaterialCloneReference.SetTexture("_Albedo", DoughTextures.Albedo);
            MaterialCloneReference.SetColor("_Color", DoughColor);
            MaterialCloneReference.SetTexture("_NormalMap", DoughTextures.Normal);
            MaterialCloneReference.SetTexture("_Specular", DoughTextures.Specular);
            MaterialCloneReference.SetTexture("_AO", DoughTextures.AO);
            
            MaterialCloneReference.SetTexture("_Albedo2", DoughTextures.Albedo);
            MaterialCloneReference.SetColor("_Color2", DoughColor);
            MaterialCloneReference.SetTexture("_NormalMap2", DoughTextures.Normal);
            MaterialCloneReference.SetTexture("_Specular2", DoughTextures.Specular);
            MaterialCloneReference.SetTexture("_AO2", DoughTextures.AO);
        }

        // The last phase overwrites the second slot with pizza textures; with a single phase both
        // branches run, leaving dough in the first slot and pizza in the second.
        if (phase == this.TransformationMeshes.Length - 1) {
            MaterialCloneReference.SetTexture("_Albedo2", PizzaTextures.Albedo);
            MaterialCloneReference.SetColor("_Color2", PizzaColor);
            MaterialCloneReference.SetTexture("_NormalMap2", PizzaTextures.Normal);
            MaterialCloneReference.SetTexture("_Specular2", PizzaTextures.Specular);
            MaterialCloneReference.SetTexture("_AO2", PizzaTextures.AO);
        }
    }

    void ReleaseBuffers()
    {
        VertBuffer?.Release();
        NormalBuffer?.Release();
    }

    void SetBlendParamsForPhase(int phase)
    {
        // Progress is reset to 0 before the new start mesh is shown.
        transformation = 0;
        try {
            MFMesh = this.TransformationMeshes[phase].StartMesh;
            SetMaterialDataForPhase(phase);
        }
        catch (System.IndexOutOfRangeException){
            Debug.Log("Not enough mesh references set up?");
        }
    }

    void OnDestroy()
    {
        ReleaseBuffers();
        Destroy(MaterialCloneReference);
    }
}
