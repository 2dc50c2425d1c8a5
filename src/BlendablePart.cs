/*
 * Each vertex of the part's mesh is tinted by the thermal state of its nearest area checker.
 * SetupPartMesh first maps every vertex to a checker index, placing skinned vertices with their
 * current bone pose. BlendTextures then turns each area's visual step and progress into a vertex
 * colour and a uv2.x value and writes both to the mesh. With blendAllMesh set, one value from
 * singleThermalArea is used for the whole mesh instead. The static overloads fill colours and uv2
 * for a plain mesh copy without needing a part instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

public class BlendablePart : Clickable
{
    /// <summary>
    /// Colour for each visual step: step 0 is red, 1 green, 2 blue, so any visual step used as an
    /// index must lie in 0..2.
    /// </summary>
    private static Color[] _tmpColor = new Color[3] {Color.red, Color.green, Color.blue};

    [Header("BlendablePart")]
    public Renderer myRenderer;
    public SkinnedMeshRenderer myRendererColl;
    public MeshFilter meshFilter;
    /// <summary>
    /// When true the part blends into its own mesh copy and destroys it in OnDestroy; when false it
    /// works on the shared mesh and reads that mesh's stored colours and uv2 rather than writing
    /// new ones.
    /// </summary>
    [System.NonSerialized, HideInInspector] public bool createMeshInstance = true;
    protected SkinnedMeshRenderer smr;

    private Vector3[] vertices;
    /// <summary>
    /// Later written to the mesh as uv2, where x carries the step progress of the vertex's area.
    /// </summary>
    private Vector2[] uvBackup;
    /// <summary>
    /// One entry per vertex holding the index of its nearest thermal area checker, or -1 when
    /// blendAllMesh was set during setup.
    /// </summary>
    private sbyte[] verticesAreas;
    /// <summary>
    /// Per-vertex colours written to the mesh by BlendTextures; null until SetupPartMesh has run on
    /// a mesh.
    /// </summary>
    private Color[] colors;
    protected Mesh partMesh;

    private Transform meshFilterTransform;
    /// <summary>
    /// Bind poses and bone weights of the skinned mesh, filled only on the SkinnedMeshRenderer path
    /// of SetupPartMesh.
    /// </summary>
    private Matrix4x4[] bindposes;
    private BoneWeight[] boneWeights;
    public sbyte[] VerticesArea => verticesAreas;
    /// <summary>
    /// Lazily takes the mesh from the MeshFilter when no mesh is cached yet: meshFilter.mesh gives
    /// this renderer its own copy, sharedMesh the asset shared with other renderers.
    /// </summary>
    public Mesh PartMesh
    {
        get
        {
            if (partMesh.IsNull() && meshFilter != null)
            {
                if (createMeshInstance)
                {
                    partMesh = meshFilter.mesh;
                }
                else
                {
                    partMesh = meshFilter.sharedMesh;
                }
            }

            return partMesh;
        }
    }

    /// <summary>
    /// When true, all vertices share the single area's value and the per-vertex area mapping is
    /// skipped.
    /// </summary>
    public bool blendAllMesh;

    /// <summary>
    /// Position in this list is the area index stored per vertex, so reordering it after setup
    /// changes which area drives which vertex.
    /// </summary>
    public List<ThermalAreaChecker> thermalAreaCheckers;
    /// <summary>
    /// Supplies the one visual value used when blendAllMesh is set, and lets blending run even with
    /// no checkers.
    /// </summary>
    protected ThermalGoodness.ThermalGoodnessArea singleThermalArea;
    public bool blendOnceOnStart = false;

    public void TriggerBlendTextures()
    {
        BlendTextures();
    }

    public void SetSingleThermalAreaPointValue(GoodnesType type, float value)
    {
        singleThermalArea.SetPointValue(type, value);
    }

    public float GetSingleThermalAreaPointValue(GoodnesType type)
    {
        return singleThermalArea.GetPointValue(type);
    }

    public void SetSingleThermalAreaVisualPointValue(float value)
    {
        singleThermalArea.SetVisualValue(value);
    }

    public float GetSingleThermalAreaVisualPointValue()
    {
        return singleThermalArea.VisualValue;
    }

    /// <summary>
    /// Computes vertex-to-area indexes for another renderer's pose, but always reads vertices from
    /// this part's mesh and loops over this part's colour count, so both meshes must have matching
    /// vertex layouts.
    /// </summary>
    public void GetVerticesThermalIndexes(Renderer renderer, sbyte[] result)
    {
        SkinnedMeshRenderer skinnedMeshRenderer = renderer as SkinnedMeshRenderer;
        MeshFilter meshFilter = renderer.GetComponent<MeshFilter>();
        Matrix4x4[] bindposes = null;
        BoneWeight[] boneWeights = null;

        Mesh mesh = null;
        if (skinnedMeshRenderer != null)
        {
            mesh = skinnedMeshRenderer.sharedMesh;
            bindposes = mesh.bindposes;
            boneWeights = mesh.boneWeights;
        }

        if (meshFilter != null)
        {
            mesh = meshFilter.sharedMesh;
        }

        if (mesh == null)
        {
            return;
        }

        Transform meshFilterTransform = renderer.transform;
        Vector3[] vertices = this.partMesh.vertices;
        Matrix4x4[] boneMatrices = null;
        if (blendAllMesh == false && skinnedMeshRenderer != null)
        {
            // For each bone, the bone's world matrix times its bind pose maps a mesh-space vertex
            // to world space as that bone would place it.
            boneMatrices = new Matrix4x4[skinnedMeshRenderer.bones.Length];
            for (int i = 0; i < boneMatrices.Length; i++)
            {
                boneMatrices[i] = skinnedMeshRenderer.bones[i].localToWorldMatrix * bindposes[i];
            }
        }

        // The caller's array passed as result is filled in place.
        for (int i = 0; i < colors.Length; i++)
        {
            result[i] = -1;

            if (!blendAllMesh)
            {
                if (skinnedMeshRenderer != null)
                {
                    BoneWeight weight = boneWeights[i];
                    Matrix4x4 bindMatrix0 = boneMatrices[weight.boneIndex0];
                    Matrix4x4 bindMatrix1 = boneMatrices[weight.boneIndex1];
                    Matrix4x4 bindMatrix2 = boneMatrices[weight.boneIndex2];
                    Matrix4x4 bindMatrix3 = boneMatrices[weight.boneIndex3];

                    // Linear blend of the four bone matrices by weight, element by element; with
                    // weights 0.75 and 0.25 on bones 0 and 1 the result is 0.75·M0 + 0.25·M1, and
                    // weights of zero drop out.
                    Matrix4x4 m = new Matrix4x4();
                    for (int n = 0; n < 16; n++)
                    {
                        m[n] = bindMatrix0[n] * weight.weight0 + bindMatrix1[n] * weight.weight1 +
                               bindMatrix2[n] * weight.weight2 + bindMatrix3[n] * weight.weight3;
                    }

                    if (result[i] == -1)
                    {
                        Vector3 vWorld = m.MultiplyPoint3x4(vertices[i]);
                        result[i] = GetThermalAreaIndex(vWorld);
                    }
                }
                else if (meshFilterTransform != null)
                {
                    if (result[i] == -1)
                    {
                        Vector3 vWorld = meshFilterTransform.TransformPoint(vertices[i]);
                        result[i] = GetThermalAreaIndex(vWorld);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the renderer and mesh filter when they are not assigned, then builds the vertex
    /// mapping; the blend on start only happens on a per-part mesh copy.
    /// </summary>
    protected virtual void Start()
    {
        if (myRenderer == null)
        {
            myRenderer = GetComponent<Renderer>();
        }

        if (myRenderer != null && myRenderer is SkinnedMeshRenderer)
        {
            smr = (SkinnedMeshRenderer)myRenderer;
        }

        if (meshFilter == null)
        {
            meshFilter = GetComponent<MeshFilter>();
        }

        SetupPartMesh();

        if (blendOnceOnStart && createMeshInstance)
        {
            BlendTextures();
        }
    }

    public void ChangeMesh(Mesh mesh)
    {
        if (meshFilter != null)
        {
            meshFilter.sharedMesh = mesh;
        }

        if (smr != null)
        {
            smr.sharedMesh = mesh;
        }

        // The new mesh needs its vertex-to-area map and colours rebuilt before it can be blended.
        // Blending writes to the mesh, so the part takes its own copy of the new one.
        createMeshInstance = true;
        SetupPartMesh();
        BlendTextures();
    }

    /// <summary>
    /// Picks the working mesh, records each vertex's nearest area and sets up the colour and uv2
    /// buffers. It must run again whenever the mesh, the bone pose that decides areas, or the
    /// checker list changes.
    /// </summary>
    protected void SetupPartMesh()
    {
        if (meshFilter != null)
        {
            if (createMeshInstance)
            {
                partMesh = meshFilter.mesh;
            }
            else
            {
                partMesh = meshFilter.sharedMesh;
            }
        }
        else if (smr != null)
        {
            if (createMeshInstance)
            {
                // A skinned mesh gets an explicit copy that is then assigned back to the renderer,
                // so blending does not alter the shared asset.
                partMesh = Object.Instantiate(smr.sharedMesh);
                smr.sharedMesh = partMesh;
            }
            else
            {
                partMesh = smr.sharedMesh;
            }

            bindposes = partMesh.bindposes;
            boneWeights = partMesh.boneWeights;
        }

        if (partMesh == null)
        {
            return;
        }

        if (meshFilter != null)
        {
            meshFilterTransform = meshFilter.GetComponent<Transform>();
        }
        else if (smr != null)
        {
            meshFilterTransform = smr.GetComponent<Transform>();
        }

        // Vertex positions are in mesh space; world placement is found per vertex below.
        vertices = partMesh.vertices;
        colors = new Color[vertices.Length];
        uvBackup = partMesh.uv;

        Matrix4x4[] boneMatrices = null;
        if (blendAllMesh == false && smr != null)
        {
            // Bone matrices are built from the current pose, so the area mapping reflects where
            // the bones sit at setup time.
            boneMatrices = new Matrix4x4[smr.bones.Length];
            for (int i = 0; i < boneMatrices.Length; i++)
            {
                boneMatrices[i] = smr.bones[i].localToWorldMatrix * bindposes[i];
            }
        }

        verticesAreas = new sbyte[vertices.Length];
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = new Color(1f, 0f, 0f, 0f);
            // The array read from partMesh.uv is only used as a buffer of the right length: every
            // entry is reset to zero before use as uv2.
            uvBackup[i] = new Vector2(0f, 0f);
            verticesAreas[i] = -1;

            if (!blendAllMesh)
            {
                if (smr != null)
                {
                    BoneWeight weight = boneWeights[i];
                    Matrix4x4 bindMatrix0 = boneMatrices[weight.boneIndex0];
                    Matrix4x4 bindMatrix1 = boneMatrices[weight.boneIndex1];
                    Matrix4x4 bindMatrix2 = boneMatrices[weight.boneIndex2];
                    Matrix4x4 bindMatrix3 = boneMatrices[weight.boneIndex3];

                    // Same weighted blend as in GetVerticesThermalIndexes; the blended matrix then
                    // moves the vertex into world space for the distance test against the
                    // checkers.
                    Matrix4x4 m = new Matrix4x4();
                    for (int n = 0; n < 16; n++)
                    {
                        m[n] = bindMatrix0[n] * weight.weight0 + bindMatrix1[n] * weight.weight1 +
                               bindMatrix2[n] * weight.weight2 + bindMatrix3[n] * weight.weight3;
                    }

                    if (verticesAreas[i] == -1)
                    {
                        Vector3 vWorld = m.MultiplyPoint3x4(vertices[i]);
                        verticesAreas[i] = GetThermalAreaIndex(vWorld);
                    }
                }
                else if (meshFilterTransform != null)
                {
                    if (verticesAreas[i] == -1)
                    {
                        Vector3 vWorld = meshFilterTransform.TransformPoint(vertices[i]);
                        verticesAreas[i] = GetThermalAreaIndex(vWorld);
                    }
                }
            }
        }

        // A per-part copy gets the freshly built neutral values, while a shared mesh keeps its
        // stored colours and uv2, which replace the buffers built above.
        if (createMeshInstance)
        {
            partMesh.colors = colors;
            partMesh.uv2 = uvBackup;
        }
        else
        {
            colors = partMesh.colors;
            uvBackup = partMesh.uv2;
        }
    }

    /// <summary>
    /// Destroys the mesh in partMesh when it is this part's own copy; a shared mesh is left alone.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (partMesh != null && createMeshInstance)
        {
            Destroy(partMesh);
        }
    }

    /// <summary>
    /// Returns a copy of the template in which every vertex shows the state of the first thermal
    /// area in the stats; bounds are recalculated after the new vertex data is set.
    /// </summary>
    public static Mesh CreateThermalsCorrectMeshInstance(Mesh meshTemplate, ProductPartStats productPartStats)
    {
        Mesh m = Instantiate(meshTemplate);
        Vector2[] uvBackupCopy = new Vector2[m.vertexCount];
        Color[] colorsCopy = new Color[m.vertexCount];
        float visualStepPercent = productPartStats.thermalGoodness.Areas[0].GetVisualStepPercent(out int visualStep);

        BlendTexturesToTarget(colorsCopy, uvBackupCopy, visualStepPercent, visualStep);

        m.colors = colorsCopy;
        m.uv2 = uvBackupCopy;
        m.RecalculateBounds();
        return m;
    }

    public static void BlendTexturesToTarget(Color[] colors, Vector2[] uv2, float visualStepPercent, int visualStep)
    {
        float stepProgress = visualStepPercent;
        // Progress is kept just below the next step so it never reaches it: visual step 1 with
        // percent 2.5 clamps to 1.9999, and a negative percent becomes 0.
        stepProgress = Mathf.Clamp(stepProgress, 0f, visualStep + 1 - 0.0001f);

        for (int i = 0; i < colors.Length; i++)
        {
            if (uv2[i].IsNull())
            {
                Debug.LogError($" uvBackup[{i}] is null, skipping element");
                continue;
            }

            // Every vertex gets the same colour and progress here; uv2.y is always 0.
            colors[i] = _tmpColor[visualStep];
            uv2[i] = new Vector2(stepProgress, 0f);
        }
    }

    /// <summary>
    /// Fills colours and uv2 in place for each vertex, using either the single area value or the
    /// value of the area that vertexToAreaMap assigns to that vertex.
    /// </summary>
    public void BlendTexturesToTarget(Color[] colors, Vector2[] uv2, sbyte[] vertexToAreaMap)
    {
        if (ShouldReturnEarly())
        {
            return;
        }

        List<float> blendedVertexValues = null;
        List<int> blendedVertexClasses = null;
        float blendAllMeshValue = 0f;
        int blendAllMeshClass = 0;
        if (blendAllMesh)
        {
            // One step and progress for the whole mesh, clamped the same way as in the static
            // overload.
            blendAllMeshValue = singleThermalArea.GetVisualStepPercent(out blendAllMeshClass);
            blendAllMeshValue =
                Mathf.Clamp(blendAllMeshValue, 0f, blendAllMeshClass + 1 - 0.0001f);
        }
        else
        {
            GetVisualData(out blendedVertexClasses, out blendedVertexValues);
        }

        for (int i = 0; i < colors.Length; i++)
        {
            if (uv2[i].IsNull())
            {
                Debug.LogError($" uvBackup[{i}] is null, skipping element");
                continue;
            }

            float stepProgress = uv2[i].x;
            if (blendAllMesh)
            {
                stepProgress = blendAllMeshValue;
                colors[i] = _tmpColor[blendAllMeshClass];
            }
            else
            {
                // An area index at or past the end of the lists, for instance after checkers were
                // removed, falls back to progress 0.99 and blue.
                stepProgress = blendedVertexValues.Count > vertexToAreaMap[i] ? blendedVertexValues[vertexToAreaMap[i]] : 0.99f;
                colors[i] = blendedVertexClasses.Count > vertexToAreaMap[i]
                    ? _tmpColor[blendedVertexClasses[vertexToAreaMap[i]]]
                    : Color.blue;
            }

            uv2[i] = new Vector2(stepProgress, 0f);
        }

        // Skips blending when there is no mesh, when there is neither a single area nor any
        // checker, or when the passed colour array is null.
        bool ShouldReturnEarly()
        {
            if (PartMesh.IsNull())
            {
                return true;
            }

            bool threshhold = thermalAreaCheckers.IsNull();
            if (singleThermalArea.IsNull())
            {
                if (threshhold || thermalAreaCheckers.Count == 0)
                {
                    return true;
                }
            }

            if (colors.IsNull())
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Blends into the cached buffers and writes them back, so SetupPartMesh must have filled
    /// colors, uvBackup and verticesAreas first.
    /// </summary>
    protected void BlendTextures()
    {
        if (PartMesh != null)
        {
            BlendTexturesToTarget(colors, uvBackup, verticesAreas);
            PartMesh.colors = colors;
            PartMesh.uv2 = uvBackup;
        }
    }

    /// <summary>
    /// Returns the list index of the checker whose transform is nearest to the world point; on
    /// equal distances the earlier one wins, and an empty list gives 0.
    /// </summary>
    sbyte GetThermalAreaIndex(Vector3 point)
    {
        float closest = float.MaxValue;
        sbyte indexClosest = 0;
        for (sbyte i = 0; i < thermalAreaCheckers.Count; i++)
        {
            float distance = Vector3.Distance(thermalAreaCheckers[i].transform.position, point);
            if (distance < closest)
            {
                closest = distance;
                indexClosest = i;
            }
        }

        return indexClosest;
    }

    /// <summary>
    /// Sets each checker's id to its list position, matching the area indexes stored per vertex.
    /// </summary>
    public void AssignThermalAreaCheckersIds()
    {
        if (thermalAreaCheckers != null && thermalAreaCheckers.Count > 0)
        {
            for (int i = 0; i < thermalAreaCheckers.Count; i++)
            {
                thermalAreaCheckers[i].id = i;
            }
        }
    }

    /// <summary>
    /// Builds two lists parallel to thermalAreaCheckers: entry i holds checker i's clamped progress
    /// and its visual step.
    /// </summary>
    void GetVisualData(out List<int> steps, out List<float> percent)
    {
        steps = new List<int>();
        percent = new List<float>();
        for (int i = 0; i < thermalAreaCheckers.Count; i++)
        {
            int visualStep;
            float stepProgress = thermalAreaCheckers[i].thermalArea.GetVisualStepPercent(out visualStep);
            stepProgress = Mathf.Clamp(stepProgress, 0f, visualStep + 1 - 0.0001f);
            steps.Add(visualStep);
            percent.Add(stepProgress);
        }
    }

    /// <summary>
    /// Collects only children active and enabled at call time, in hierarchy order, and that order
    /// becomes the area index.
    /// </summary>
    [ContextMenu("Find all thermal area checkers")]
    public void FindAllThermalAreaCheckers()
    {
        thermalAreaCheckers =
            GetComponentsInChildren<ThermalAreaChecker>().Where(x => x.isActiveAndEnabled).ToList();
    }
}
