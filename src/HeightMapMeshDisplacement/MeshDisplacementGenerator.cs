/*
 * Moves mesh vertices so the meshes rest on a height map surface. A height map is either rendered
 * or copied, and can be blurred with repeated blits. Each mesh's world-space vertices are
 * projected through the height map camera to viewport UVs, and all of these UVs are packed into
 * one array. A compute shader samples the texture into the shared heights array, which is read
 * back one frame later. Each mesh's slice of heights then sets its vertex y values, blended by
 * FlatnessLevel toward the height under the vertex nearest the surface. DisplaceAllObjects does
 * one pass from BaseHeightMap and then renders the meshes into a new BaseHeightMap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;


namespace HeightMapMeshDisplacement
{
    [ExecuteAlways]
    public class MeshDisplacementGenerator : MonoBehaviour
    {
        #region Fields

        #region ShaderConstants
        /// <summary>
        /// Kernel name resolved in Start; the other constants are property names on the compute
        /// shader.
        /// </summary>
        private const string KERNEL_NAME = "ReadHeightMapAtUVs";
        private const string DISPLACEMENT_TEX_NAME = "DisplacementTex";
        private const string TEXT_SIZE_NAME = "TexSize";
        private const string VERT_COUNT_NAME = "VertCount";
        private const string UV_BUFFER_NAME = "UVBuffer";
        private const string HEIGHT_BUFFER_NAME = "ColorBuffer";
        private const string RENDER_DISTANCE_NAME = "RenderDistance";
        private const string FAR_CLIP_POSITION_NAME = "FarClipPlaneWorldPositionY";
        #endregion

        #region SerilaziedFields

        [Header("Generation Data Sources")]
        [SerializeField]
        private MeshRenderer heightMapSurface;

        [SerializeField]
        private List<MeshHeightMapDisplacementData> objectsToDisplace = new List<MeshHeightMapDisplacementData>();

        
        [Header("Height Map Updater")]
        [SerializeField]
        private HeightMapRenderCamera heightMapRenderCamera;
        
        
        [Header("Compute Shader")]
        [SerializeField]
        private ComputeShader displacementShader;

        /// <summary>
        /// Assigned only in Start and stays 0 until Start runs.
        /// </summary>
        private int shaderKernelIndex;

        [Header("Params")]
        [InspectorName("Smooth Meshes")]
        [SerializeField]
        private bool useBlurredTex = true;
        
        [SerializeField] private Material blurMaterial;
        /// <summary>
        /// Number of passes of blurMaterial; see ModifyTextureWithMaterial for how many blits
        /// actually run.
        /// </summary>
        [SerializeField] private int blurIterations = 1;

        [Header("Debug")]
        [SerializeField]
        private bool lockExecution = true;

        #endregion

        #region Inner

        /// <summary>
        /// Replaced on each read-back in GetTextureValuesForMesh; DisplaceObjects copies its slices
        /// out straight after the read.
        /// </summary>
        private float[] heights;

        #endregion

        #endregion
        

        #region Properties
        
        /// <summary>
        /// Owned by this component: SetBaseHeightMaps, ClearHeightMaps and DisplaceAllObjects
        /// destroy the previous texture when they replace it.
        /// </summary>
        public RenderTexture BaseHeightMap { get; private set; }
        public float NearClipPlaneWorldPositionY => heightMapRenderCamera.NearClipPlaneWorldPositionY;
        public float FarClipPlaneWorldPositionY => heightMapRenderCamera.FarClipPlaneWorldPositionY;
        public float RenderDistance => heightMapRenderCamera.RenderDistance;

        #endregion


        #region Unity Methods

        private void Start()
        {
            shaderKernelIndex = displacementShader.FindKernel(KERNEL_NAME);
        }

        private void OnEnable()
        {        
            // Setting enabled to false does not stop this call, so the code below still runs in
            // play mode.
            if (Application.isPlaying)
            {
                enabled = false;
            }
            
            if (lockExecution)
                return;

            // Copies the surface material's _HeightMap texture into BaseHeightMap.
            Graphics.Blit((Texture2D)heightMapSurface.sharedMaterial.GetTexture("_HeightMap"), BaseHeightMap);

            heightMapRenderCamera.Initialize();
        }

        private void OnDisable()
        {
            if (lockExecution)
                return;
            
            heightMapRenderCamera.Deinitialize();
        }

        private void Update()
        {
            if (lockExecution)
                return;

            EditorDisplaceAllObjects();
        }

        #endregion

        #region UpdateMethods

        private void EditorDisplaceAllObjects()
        {
            // Runs only on odd frame counts: frame 10 returns, frame 11 runs.
            if (!EditorParamsAreConsistent() || Time.frameCount % 2 == 0)
                return;


            RenderTexture heightMapTex = null;
            RenderTexture blurredTex = null;

            var objectsToDisplaceCopy = new List<MeshHeightMapDisplacementData>(objectsToDisplace);
            var renderers = new List<Renderer>{heightMapSurface};

            // This is the camera's shared HeightMap rather than a pooled texture, so only
            // blurredTex is released after displacement.
            heightMapTex = heightMapRenderCamera.RenderToHeightMapRT(renderers);

            if (useBlurredTex)
            {
                // Passing temporary = true takes the result from the pool, and
                // DisplaceObjectsAndRelease releases it later.
                blurredTex = ModifyTextureWithMaterial(heightMapTex, blurMaterial, blurIterations, true);
            }

            RenderTexture texToUse = useBlurredTex ? blurredTex : heightMapTex;
            
            StartCoroutine(DisplaceObjectsAndRelease(objectsToDisplaceCopy.Where(x => !x.IgnoreDisplacement).ToList(), texToUse, blurredTex));
        }

        /// <summary>
        /// Releases the pooled texture only after displacement has read from it.
        /// </summary>
        private IEnumerator DisplaceObjectsAndRelease(List<MeshHeightMapDisplacementData> toDisplace, RenderTexture displacementTex, RenderTexture toRelease)
        {
            yield return DisplaceObjects(toDisplace, displacementTex);
            RenderTexture.ReleaseTemporary(toRelease);
        }

        #endregion

        #region DataSource

        #region CheckMethods

        /// <summary>
        /// Logs every failed check rather than stopping at the first one, then returns false if any
        /// check failed.
        /// </summary>
        private bool EditorParamsAreConsistent()
        {
            bool paramsConsistent = true;

            if (heightMapSurface == null ||
                objectsToDisplace == null ||
                objectsToDisplace.Count == 0)
            {
                Debug.LogError("Not enough data to generate objects displacement. Leaving method." +
                               $"\n Height Map Renderer: {heightMapSurface}," +
                               $"\n Objects To Displace: {objectsToDisplace}." +
                               $"\n{Environment.StackTrace}");
                paramsConsistent = false;
            }

            if (heightMapRenderCamera == null)
            {
                Debug.LogError($"Height map generation camera not found. Leaving method.");
                paramsConsistent = false;
            }


            return paramsConsistent;
        }

        #endregion

        #region Set

        public void ClearHeightMaps()
        {
            if (BaseHeightMap != null)
                Destroy(BaseHeightMap);

            BaseHeightMap = null;
        }

        /// <summary>
        /// The previous map is destroyed and the given texture is taken over, so it will be
        /// destroyed when it is replaced.
        /// </summary>
        public void SetBaseHeightMaps(RenderTexture heightMap)
        {
            if (BaseHeightMap != null)
                Destroy(BaseHeightMap);
            
            BaseHeightMap = heightMap;
        }
        
        public void SetDisplacementGenerationSources(List<MeshHeightMapDisplacementData> objectsToDisplace)
        {
            // Stores the caller's list reference, not a copy.
            this.objectsToDisplace = objectsToDisplace;
        }
        
        /// <summary>
        /// With the defaults, blur is on with no material; a null material makes
        /// ModifyTextureWithMaterial return a plain copy.
        /// </summary>
        public void SetBlurParams(bool useBlurredTexture = true, Material blurMaterial = null, int iterationsCount = 5)
        {
            useBlurredTex = useBlurredTexture;
            this.blurMaterial = blurMaterial;
            blurIterations = iterationsCount;
        }

        #endregion
        
        #endregion
        
        #region ModifyingMethods

        public RenderTexture RenderHeightMap(List<Renderer> renderers)
        {
            return heightMapRenderCamera.RenderToHeightMapRT(renderers);
        }
        
        /// <summary>
        /// Returns a new texture made from BaseHeightMap and the renderers; BaseHeightMap itself is
        /// not changed here.
        /// </summary>
        public RenderTexture UpdateHeightMap(List<Renderer> renderers)
        {
            return heightMapRenderCamera.UpdateRenderTextureWithRenderers(BaseHeightMap, renderers);
        }

        /// <summary>
        /// Reports through onComplete: (false, null) for an empty list or a missing base map or
        /// camera, otherwise (true, the new BaseHeightMap).
        /// </summary>
        public IEnumerator DisplaceAllObjects(List<MeshHeightMapDisplacementData> objectsToDisplace, Action<bool, RenderTexture> onComplete)
        {
            if (objectsToDisplace == null || objectsToDisplace.Count == 0 || !ParamsAreConsistent())
            {
                onComplete?.Invoke(false, null);
                yield break;
            }

            // Works on a pooled copy so that the blur and the sampling never read the map that is
            // about to be destroyed.
            RenderTexture heightMapTex = RenderTexture.GetTemporary(BaseHeightMap.width, BaseHeightMap.height, 0, RenderTextureFormat.ARGB32);
            RenderTexture blurredTex = null;

            Graphics.Blit(BaseHeightMap, heightMapTex);

            if (useBlurredTex)
            {
                blurredTex = ModifyTextureWithMaterial(heightMapTex, blurMaterial, blurIterations, true);
            }

            RenderTexture texToUse = useBlurredTex ? blurredTex : heightMapTex;

            // Objects flagged IgnoreDisplacement are skipped here, but they are still rendered
            // into the new map below.
            var checkedObjs = objectsToDisplace.Where(x => !x.IgnoreDisplacement).ToList();
            if(checkedObjs.Count > 0)
                yield return DisplaceObjects(checkedObjs, texToUse);
            

            var vec = objectsToDisplace.Select(x => (Renderer)x.MeshRenderer).ToList();
            
            // The old map is destroyed first; the combine that follows reads heightMapTex, which
            // is an independent copy.
            if(BaseHeightMap != null)
                Destroy(BaseHeightMap);
            
            BaseHeightMap = heightMapRenderCamera.UpdateRenderTextureWithRenderers(heightMapTex, vec);

            // Both pooled textures are released only after the combine has read heightMapTex.
            RenderTexture.ReleaseTemporary(heightMapTex);
            RenderTexture.ReleaseTemporary(blurredTex);
            
            onComplete?.Invoke(true, BaseHeightMap);
        }

        #endregion

        #region DataSource

        #region CheckMethods

        private bool ParamsAreConsistent()
        {
            bool paramsConsistent = true;

            if (BaseHeightMap == null)
            {
                Debug.LogError("Not enough data to generate objects displacement. Leaving method." +
                               $"\n Base Height Map: {BaseHeightMap}," +
                               $"\n Objects To Displace: {objectsToDisplace}." +
                               $"\n{Environment.StackTrace}");
                paramsConsistent = false;
            }

            if (heightMapRenderCamera == null)
            {
                Debug.LogError($"Height map generation camera not found. Leaving method.");
                paramsConsistent = false;
            }


            return paramsConsistent;
        }
        
        #endregion


        #region DisplacementData

        /// <summary>
        /// Accepts each entry whose XZ footprint overlaps no earlier entry, counting rejected ones
        /// as well. For example, with A, then B overlapping A, then C overlapping only B, both B
        /// and C are rejected.
        /// </summary>
        private List<MeshHeightMapDisplacementData> GetObjectsToDisplace(List<MeshHeightMapDisplacementData> selectFrom, out List<MeshHeightMapDisplacementData> notDisplaced)
        {
            var toDisplace = new List<MeshHeightMapDisplacementData>();
            notDisplaced = new List<MeshHeightMapDisplacementData>();
            for (int i = 0; i < selectFrom.Count; i++)
            {
                bool isValid = true;
                for (int j = 0; j < i; j++)
                {
                    if (CheckBoundsOverlap(selectFrom[i].MeshRenderer.bounds,
                            selectFrom[j].MeshRenderer.bounds, RotationAxis.Y))
                    {
                        isValid = false;
                        break;
                    }
                }

                if (isValid)
                {
                    toDisplace.Add(selectFrom[i]);
                }
                else
                {
                    notDisplaced.Add(selectFrom[i]);
                }
            }

            return toDisplace;
        }
        #endregion

       
        #region Main

        private IEnumerator DisplaceObjects(List<MeshHeightMapDisplacementData> toDisplace,
            RenderTexture displacementTex)
        {
            #region ObjectsData

            // vertices comes from BaseMash, while worlds comes from the filter's current shared
            // mesh; the two are indexed together, so their vertex counts must match.
            var vertices = new List<Vector3[]>();
            var worlds = new List<Vector3[]>();

            var uvs = new List<Vector2[]>();

            for (int i = 0; i < toDisplace.Count; i++)
            {
                vertices.Add(toDisplace[i].BaseMash.vertices);
                worlds.Add(VertPosToWorldPos(toDisplace[i].MeshFilter));
                uvs.Add(WorldPosToHeightMapUV(worlds[i]));
            }

            #endregion

            #region Compute Shader prep
            
            
            int vertCount = vertices.Sum(x => x.Length);
            int[] startIndexes;
            int[] lengths;
            // Records each mesh's slice: meshes with 4 and 6 vertices give starts 0 and 4 and
            // lengths 4 and 6.
            Vector2[] uvsArray = CombineArrays(uvs, out startIndexes, out lengths);

            #endregion
            

            // After this returns, heights holds one value per packed UV, in the same order.
            yield return GetTextureValuesForMesh(vertCount, uvsArray, displacementTex);
            

           for (int i = 0; i < toDisplace.Count; i++)
           {
               int startIndexOfHeights = startIndexes[i];
               int idsLen = lengths[i];
               
               float[] currHeights = new float[idsLen];
               Array.Copy(heights, startIndexOfHeights, currHeights, 0, idsLen);
               
               DisplaceMesh(toDisplace[i], vertices[i], worlds[i], currHeights);
           }
        }

        #endregion

        #region Local

        #region Methods

        /// <summary>
        /// Sets each vertex y to lerp(height under that vertex, height under the closest vertex,
        /// FlatnessLevel), plus the vertex's local y offset from the closest vertex, minus the
        /// transform's world y. For example, with heights 3 and 2, flatness 0.5, an offset of 0.5
        /// and a transform y of 1, the result is 2.5 + 0.5 - 1 = 2.
        /// </summary>
        private void DisplaceMesh(MeshHeightMapDisplacementData transformable, Vector3[] vertices, Vector3[] worlds,  float[] heights)
        {
            int vertCount = vertices.Length;

            ClosestVertData closestVertData = GetMinDistanceToSurface(vertices, worlds, heights);
            
            Vector3[] displacedVertices = new Vector3[vertCount];
            
            
            for (int i = 0; i < vertCount; i++)
            {
                float lerpToValue = heights[i];
                float lerpFromValue = closestVertData.heightMapWorldPos.y;

                Vector3 dist = vertices[i] - closestVertData.vertPos;
                
                // x and z keep their base values; only y is replaced.
                displacedVertices[i] = vertices[i];

                displacedVertices[i].y = Mathf.Lerp(lerpToValue, lerpFromValue, transformable.FlatnessLevel) + dist.y -
                                         transformable.Transform.position.y;
            }

            // Writes into the shared mesh asset, so every renderer using that mesh sees the
            // change.
            transformable.MeshFilter.sharedMesh.vertices = displacedVertices;
            transformable.MeshFilter.sharedMesh.RecalculateBounds();
            transformable.MeshFilter.sharedMesh.RecalculateNormals();
        }

        /// <summary>
        /// Picks the vertex with the smallest value of world y minus map height, meaning the lowest
        /// one relative to the surface. Ties keep the first vertex found, and empty input returns
        /// zero vectors.
        /// </summary>
        private ClosestVertData GetMinDistanceToSurface(Vector3[] vertices, Vector3[] worlds, float[] heightMapValues)
        {
            ClosestVertData fwd = new ClosestVertData();

            float value = float.MaxValue;

            for (int i = 0; i < vertices.Length; i++)
            {
                float curr = worlds[i].y - heightMapValues[i];
                if (curr < value)
                {
                    value = curr;
                    fwd.vertPos = vertices[i];
                    fwd.heightMapWorldPos = worlds[i];
                    fwd.heightMapWorldPos.y = heightMapValues[i];
                }
            }

            return fwd;
        }

        #endregion
        
        #region Rendering_Methods

        private struct ClosestVertData
        {
            public Vector3 vertPos, heightMapWorldPos;
        }


        private IEnumerator GetTextureValuesForMesh(int vertCount, Vector2[] uvs, RenderTexture renderTexture)
        {
            // A new zeroed array, which is also uploaded as the initial contents of colorBuffer.
            heights = new float[vertCount];
            
            using (ComputeBuffer uvsBuffer = new ComputeBuffer(vertCount, sizeof(float) * 2))
            {
                using (ComputeBuffer colorBuffer = new ComputeBuffer(vertCount, sizeof(float)))
                {
                    uvsBuffer.SetData(uvs);
                    colorBuffer.SetData(heights);
                    
                    displacementShader.SetTexture(shaderKernelIndex, DISPLACEMENT_TEX_NAME, renderTexture);
                    // TexSize comes from the camera's textureSize setting, not from
                    // renderTexture's own width.
                    displacementShader.SetInt(TEXT_SIZE_NAME, heightMapRenderCamera.TextureSize);
                    displacementShader.SetBuffer(shaderKernelIndex, UV_BUFFER_NAME, uvsBuffer);
                    displacementShader.SetInt(VERT_COUNT_NAME, vertCount);
                    displacementShader.SetBuffer(shaderKernelIndex, HEIGHT_BUFFER_NAME, colorBuffer);
                    displacementShader.SetFloat(RENDER_DISTANCE_NAME, RenderDistance);
                    displacementShader.SetFloat(FAR_CLIP_POSITION_NAME, FarClipPlaneWorldPositionY);

                    // Dispatches a single thread group.
                    displacementShader.Dispatch(shaderKernelIndex, 1, 1, 1);

                    // Waits one frame before reading back; the using blocks dispose of both
                    // buffers afterward.
                    yield return null;

                    colorBuffer.GetData(heights);
                }
            }
        }
        #endregion
        
        #region CoordSystem_Methods
        
        /// <summary>
        /// Projects both bounds onto the plane at right angles to flatAxis and tests whether the
        /// two rectangles overlap.
        /// </summary>
        private bool CheckBoundsOverlap(Bounds bounds1, Bounds bounds2, RotationAxis flatAxis)
        {
            Rect rect1 = BoundToRect(bounds1, flatAxis);
            Rect rect2 = BoundToRect(bounds2, flatAxis);
            
            bool overlaps = rect1.Overlaps(rect2);
            
            return overlaps;
        }
        
        /// <summary>
        /// For Y the rectangle uses (x, z), for X it uses (y, z), and for Z it uses (x, y).
        /// </summary>
        private Rect BoundToRect(Bounds bounds, RotationAxis flatAxis)
        {
            return new Rect
            {
                x = flatAxis == RotationAxis.X ? bounds.min.y : bounds.min.x,
                y = flatAxis == RotationAxis.Z ? bounds.min.y : bounds.min.z,
                width = flatAxis == RotationAxis.X ? bounds.size.y : bounds.size.x,
                height = flatAxis == RotationAxis.Z ? bounds.size.y : bounds.size.z
            };
        }

        private Vector3[] VertPosToWorldPos(MeshFilter meshFilter)
        {
            return VertPosToWorldPos(meshFilter.transform, meshFilter.sharedMesh.vertices);
        }

        private Vector3[] VertPosToWorldPos(Transform meshTransform, Vector3[] vertPos)
        {
            Vector3[] values = new Vector3[vertPos.Length];
            for (int i = 0; i < vertPos.Length; i++)
            {
                values[i] = meshTransform.TransformPoint(vertPos[i]);
            }

            return values;
        }

        private Vector2[] WorldPosToHeightMapUV(Vector3[] worldPosArray)
        {
            Vector2[] uvs = new Vector2[worldPosArray.Length];

            for (int i = 0; i < worldPosArray.Length; i++)
            {
                // The viewport z is dropped; x and y fall between 0 and 1 for points inside the
                // camera view.
                uvs[i] = heightMapRenderCamera.Camera.WorldToViewportPoint(worldPosArray[i]);
            }

            return uvs;
        }

        /// <summary>
        /// Flattens the arrays in order and records each one's start index and length, which
        /// DisplaceObjects uses to slice the heights.
        /// </summary>
        private T[] CombineArrays<T>(List<T[]> arrays, out int[] arrayIndexes, out int[] lengths) where T : struct
        {
            T[] array = new T[arrays.Sum(x => x.Length)];
            arrayIndexes = new int[arrays.Count];
            lengths = new int[arrays.Count];
            
            int destIndex = 0;
            for (int i = 0; i < arrays.Count; i++)
            {
                lengths[i] = arrays[i].Length;
                
                Array.Copy(arrays[i], 0, array, destIndex, lengths[i]);
                arrayIndexes[i] = destIndex;
                destIndex += lengths[i];
            }

            return array;
        }

        #endregion
        
        
        #endregion


        #endregion

        #region Extensions

        /// <summary>
        /// Ping-pongs the modifier between two square textures sized by input.width, and adds one
        /// more pass when n is odd, so the result always ends in rRend. n = 1 gives 2 blits, n = 2
        /// gives 2, n = 3 gives 4, and n = 0 gives a plain copy.
        /// </summary>
        public static RenderTexture ModifyTextureWithMaterial(RenderTexture input, Material modifier, int n = 1, bool temporary = false)
        {
            if (input == null)
            {
                return null;
            }

            if (modifier == null)
            {
                RenderTexture tmpMat = SquareRenderTexture(input.width, temporary);
                Graphics.Blit(input, tmpMat);
                return tmpMat;
            }

            // rTex always comes from the pool and is released here, while rRend follows the
            // temporary flag and belongs to the caller.
            RenderTexture rTex = SquareRenderTexture(input.width, true);
            RenderTexture rRend = SquareRenderTexture(input.width, temporary);

            
            Graphics.Blit(input, rRend);

            for (int i = 0; i < n; i++)
            {
                if (i % 2 == 0)
                {
                    Graphics.Blit(rRend, rTex, modifier);
                }
                else
                {
                    Graphics.Blit(rTex, rRend, modifier);
                }
            }

            if (n % 2 != 0)
            {
                Graphics.Blit(rTex, rRend, modifier);
            }

            RenderTexture.ReleaseTemporary(rTex);

            return rRend;
        }

        /// <summary>
        /// Uses Destroy in play mode and DestroyImmediate in edit mode.
        /// </summary>
        public static void DestroyObject(Object obj)
        {
            if (Application.isPlaying)
            {
                Destroy(obj);
            }
            else
            {
                DestroyImmediate(obj);
            }
        }
        
        public static RenderTexture SquareRenderTexture(int size, bool temporary)
        {
            if (temporary)
            {
                return RenderTexture.GetTemporary(size, size, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
            }

            return new RenderTexture(size, size, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
        }
        
        #endregion
        
    }
}
