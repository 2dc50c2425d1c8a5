namespace Pizza
{
    using System;
    using System.Collections;
    using System.Linq;
    using Configuration;
    using DG.Tweening;
    using Initialization;
    using Saves;
    using UnityEngine;
    using LanleTix;

    /// <summary>
    /// Contains information about its corresponding pizza sauce and provides functionality for its modification.
    /// </summary>
    public class PizzaSauceController : MonoBehaviour, IPizzaComponent, IInitializable
    {
        /// <summary>
        /// Kernel, property and buffer names must match those declared in the mask overlap compute
        /// shader, or FindKernel and the Set calls will not bind.
        /// </summary>
        private const string KERNEL_NAME = "Main";
        private const string INPUT_TEXTURE_RESOLUTION_PROPERTY_NAME = "InputTexturesResolution";
        private const string MASK_TEXTURE_PROPERTY_NAME = "Mask";
        private const string OUTPUT_DATA_PROPERTY_NAME = "Output";

        /// <summary>
        /// Reference to the obtained instance of <see cref="PizzaBase"/> that is used for communication with other components.
        /// </summary>
        [SerializeField]
        private PizzaBase ownerPizzaBase;

        /// <summary>
        /// <see cref="PizzaSauceHeatTakerComponent"/> that is responsible for receiving the heat from the <see cref="PizzaBase"/>.<br/>
        /// The received heat represents the current state of the processed <see cref="PizzaSauceController"/>.
        /// </summary>
        [SerializeField]
        private PizzaSauceHeatTakerComponent pizzaSauceHeatTakerComponent;

        /// <summary>
        /// Compute shader that is dispatched to calculate ratio threshold between masks.
        /// </summary>
        [SerializeField]
        private ComputeShader maskOverlapRatioShader;

        /// <summary>
        /// Texture shader that is dispatched to combine masks.
        /// </summary>
        [SerializeField]
        private Shader pizzaSauceCombineMasksShader;

        /// <summary>
        /// Size of the created render textures.
        /// </summary>
        [SerializeField]
        private int maskRenderTextureSize;

        /// <summary>
        /// "Brush" mesh used to draw masks.
        /// </summary>
        [SerializeField]
        private GameObject brushMeshObject;

        /// <summary>
        /// "Painted" mesh used to draw mask.
        /// </summary>
        [SerializeField]
        private GameObject paintedMeshObject;

        /// <summary>
        /// "Result" mesh used to visualize final sauce state.
        /// </summary>
        [SerializeField]
        private GameObject resultMeshObject;

        /// <summary>
        /// Helper mesh used to visualize final sauce state.
        /// </summary>
        [SerializeField]
        private GameObject helperResultMeshObject;

        /// <summary>
        /// Normal helper mesh used to visualize final sauce state.
        /// </summary>
        [SerializeField]
        private GameObject normalHelperMeshObject;

        /// <summary>
        /// The brush data.
        /// </summary>
        [SerializeField]
        private BrushData brushData;

        /// <summary>
        /// The pizza sauce turn in stain brush data.
        /// </summary>
        [SerializeField]
        private BrushData pizzaSauceStainBrushData;

        /// <summary>
        /// When enabled, calculates ratio threshold between <see cref="brushMaskRenderTexture"/> and <see cref="PaintedMaskRenderTexture"/>,
        /// and draws only if ratio is greater than <see cref="ratioThreshold"/>
        /// </summary>
        [SerializeField]
        private bool enableProcessRatioThreshold;

        /// <summary>
        /// Defines precision of <see cref="OutputData"/>. Greater value requires greater ratio overlapping.
        /// </summary>
        [SerializeField]
        private float ratioThreshold;

        /// <summary>
        /// "Brush mask" render texture used for visual simulation of pizza sauce brush mask.
        /// </summary>
        [SerializeField] [ReadOnly]
        private RenderTexture brushMaskRenderTexture;

        /// <summary>
        /// "Painted mask" render texture used to store final state of the pizza sauce mask.
        /// </summary>
        [SerializeField] [ReadOnly]
        private RenderTexture paintedMaskRenderTexture;

        /// <summary>
        /// "Result mask" render texture
        /// </summary>
        [SerializeField] [ReadOnly]
        private RenderTexture resultMaskRenderTexture;

        /// <summary>
        /// Combine mask shader material
        /// </summary>
        private Material combineMaskMaterial;

        /// <summary>
        /// "Painted" mesh renderer.
        /// </summary>
        private MeshRenderer paintedMeshObjectRenderer;

        /// <summary>
        /// "Result" mesh renderer.
        /// </summary>
        private MeshRenderer resultMeshObjectRenderer;

        /// <summary>
        /// Helper result mesh renderer
        /// </summary>
        private MeshRenderer helperResultMeshObjectRenderer;

        /// <summary>
        /// Normal helper mesh renderer
        /// </summary>
        private MeshRenderer normalHelperMeshObjectRenderer;

        /// <summary>
        /// Information about the result of ray that hit a surface
        /// </summary>
        private RaycastHit hitInfo;

        /// <summary>
        /// Previous point position used to calculate painting direction
        /// </summary>
        private Vector3 previousPointPosition;

        /// <summary>
        /// The calculated painting direction.
        /// </summary>
        private Vector3 paintingDirection;

        /// <summary>
        /// Index of kerner in ratio shader
        /// </summary>
        private int shaderKernelIndex;

        /// <summary>
        /// Buffer that is being send to compute shader as parameter
        /// </summary>
        private ComputeBuffer computeBuffer;

        /// <summary>
        /// Container for buffer data that is read from compute shader as parameter
        /// </summary>
        private float[] outputData;

        /// <summary>
        /// Handle for reading buffer data.
        /// </summary>
        private Coroutine getDataFromBufferCorutine;

        /// <summary>
        /// Gets <see cref="PaintedMaskRenderTexture"/>.
        /// </summary>
        public RenderTexture PaintedMaskRenderTexture { get => this.paintedMaskRenderTexture; private set => this.paintedMaskRenderTexture = value; }

        /// <summary>
        /// Gets <see cref="brushMeshObject"/>.
        /// </summary>
        public GameObject BrushMeshObject => this.brushMeshObject;

        /// <summary>
        /// Gets the average of the positive values read back from the GPU.
        /// </summary>
        public float OutputData
        {
            // Only positive entries are averaged, so thread groups that saw no overlap do not pull
            // the ratio down; e.g. readback [0, 0.5, 1] gives (0.5 + 1) / 2 = 0.75.
            get
            {
                var filteredOutput = this.outputData.Where(value => value > 0);
                if (filteredOutput.Count() != 0)
                {
                    return filteredOutput.Sum() / filteredOutput.Count();
                }

                // No positive entry at all reads as no overlap, which never exceeds a non-negative
                // ratioThreshold.
                return 0f;
            }
        }

        /// <summary>
        /// Gets number of thread groups.
        /// </summary>
        public int NumberOfThreadGroups => (this.maskRenderTextureSize + 63) / 64;

        /// <summary>
        /// Gets an instance of <see cref="PizzaBase"/> that owns this component.
        /// </summary>
        public PizzaBase OwnerPizzaBase { get; private set; }

        /// <summary>
        /// Gets an instance of a component responsible for receiving the heat from the owner pizza base.
        /// </summary>
        public PizzaSauceHeatTakerComponent PizzaSauceHeatTakerComponent => this.pizzaSauceHeatTakerComponent;

        /// <inheritdoc cref="IInitializable.Initialized"/>
        public bool Initialized { get; private set; }

        /// <summary>
        /// Self-initializes on Start; the Initialized guard makes a later explicit Initialize call
        /// a no-op.
        /// </summary>
        private void Start()
        {
            Initialize(null);
        }

        /// <inheritdoc cref="IInitializable.Initialize(Action)"/>
        public void Initialize(Action initialized = null)
        {
            // Repeat calls return early so GPU buffers, the material and render textures are
            // created once per component.
            if (this.Initialized)
            {
                return;
            }

            // One output slot per thread group: the buffer holds NumberOfThreadGroups floats of 4
            // bytes each, and outputData mirrors that length so GetData fills it exactly.
            // NumberOfThreadGroups rounds up, e.g. a size of 500 gives (500 + 63) / 64 = 8 groups,
            // as does 512.
            this.shaderKernelIndex = this.maskOverlapRatioShader.FindKernel(KERNEL_NAME);
            this.computeBuffer = new ComputeBuffer(this.NumberOfThreadGroups, 4);
            this.outputData = new float[this.NumberOfThreadGroups];

            this.combineMaskMaterial = new Material(this.pizzaSauceCombineMasksShader);

            // All three masks share one size and format so the blits between them and the combine
            // pass map pixel for pixel.
            this.brushMaskRenderTexture = this.CreateRenderTexture(this.maskRenderTextureSize, RenderTextureFormat.ARGB32);
            this.PaintedMaskRenderTexture = this.CreateRenderTexture(this.maskRenderTextureSize, RenderTextureFormat.ARGB32);
            this.resultMaskRenderTexture = this.CreateRenderTexture(this.maskRenderTextureSize, RenderTextureFormat.ARGB32);

            // These renderers are cached for LerpMaterials, SetMaterial and UpdateMaterials;
            // calling those before initialization finds them unset.
            this.paintedMeshObjectRenderer = this.paintedMeshObject.gameObject.GetComponent<MeshRenderer>();
            this.resultMeshObjectRenderer = this.resultMeshObject.gameObject.GetComponent<MeshRenderer>();
            this.helperResultMeshObjectRenderer = this.helperResultMeshObject.gameObject.GetComponent<MeshRenderer>();
            this.normalHelperMeshObjectRenderer = this.normalHelperMeshObject.gameObject.GetComponent<MeshRenderer>();

            this.Initialized = true;
            initialized?.Invoke();
        }

        /// <inheritdoc cref="IInitializable.Deinitialize"/>
        public void Deinitialize()
        {
        }

        /// <summary>
        /// Create render texture with given size and type.
        /// </summary>
        /// <param name="size">Width and height.</param>
        /// <param name="textureFormat">Texture format.</param>
        /// <returns>Created render texture.</returns>
        private RenderTexture CreateRenderTexture(int size, RenderTextureFormat textureFormat)
        {
            RenderTexture renderTexture = new RenderTexture(size, size, 0, textureFormat);
            // Random write is enabled so compute shaders can write to these textures as well as
            // read them.
            renderTexture.enableRandomWrite = true;

            return renderTexture;
        }

        /// <summary>
        /// Atempts to lerp between sauce stage states by combining two given materials based on a given <paramref name="interpolationValue"/>.
        /// </summary>
        /// <param name="firstMaterial">The first material.</param>
        /// <param name="secondMaterial">The second material.</param>
        /// <param name="interpolationValue">The interpolation value, where 0.0 ~= firstMaterial and 1.0 ~= secondMaterial.</param>
        public void LerpMaterials(Material firstMaterial, Material secondMaterial, float interpolationValue)
        {
            // Each stage property is blended independently; interpolationValue 0 reproduces
            // firstMaterial's values and 1 reproduces secondMaterial's, e.g. 0.25 gives three
            // quarters first, one quarter second.
            var lerpedColor = Color.Lerp(firstMaterial.GetColor("_Color"), secondMaterial.GetColor("_Color"), interpolationValue);
            var lerpedSecondColor = Color.Lerp(firstMaterial.GetColor("_SecondColor"), secondMaterial.GetColor("_SecondColor"), interpolationValue);
            var lerpedInnerSmothness = Mathf.Lerp(firstMaterial.GetFloat("_InnerSmoothness"), secondMaterial.GetFloat("_InnerSmoothness"), interpolationValue);
            var lerpedOuterSmoothness = Mathf.Lerp(firstMaterial.GetFloat("_OuterSmoothness"), secondMaterial.GetFloat("_OuterSmoothness"), interpolationValue);
            var lerpedTransparent = Mathf.Lerp(firstMaterial.GetFloat("_Transparent"), secondMaterial.GetFloat("_Transparent"), interpolationValue);

            // Writes go to the renderer's own material instance, so other objects sharing the
            // source materials are not changed.
            this.resultMeshObjectRenderer.material.SetColor("_Color", lerpedColor);
            this.resultMeshObjectRenderer.material.SetColor("_SecondColor", lerpedSecondColor);
            this.resultMeshObjectRenderer.material.SetFloat("_InnerSmoothness", lerpedInnerSmothness);
            this.resultMeshObjectRenderer.material.SetFloat("_OuterSmoothness", lerpedOuterSmoothness);
            this.resultMeshObjectRenderer.material.SetFloat("_Transparent", lerpedTransparent);
        }

        /// <summary>
        /// Sets sauce stage materials and its color based on current sauce recipe id and current sauce stage of <see cref="PizzaSauceHeatTakerComponent"/>
        /// </summary>
        public void SetMaterial(int sauceRecipeID, int stageIndex = 0)
        {
            var pizzaSauceConfiguration = Game.Configurations.Pizza.Sauce;
            var sauceMaterial = pizzaSauceConfiguration.GetPizzaSauceMaterialByRecipeID(sauceRecipeID, stageIndex);
            if (sauceMaterial != null)
            {
                // A missing stage material leaves the current result material as it is rather than
                // clearing it.
                this.resultMeshObjectRenderer?.material?.CopyPropertiesFromMaterial(sauceMaterial);
            }

            var pizzaSauceStats = this.ownerPizzaBase?.PizzaIngredientsComponent?.PizzaSauceStats;
            // Recipe ID -1 marks a sauce without a configured recipe; its colour comes from the
            // fluid colour data and overrides the copied material colour, so this must run after
            // the copy.
            var immediate = pizzaSauceStats != null && pizzaSauceStats.RecipeID == -1;
            if (immediate)
            {
                this.resultMeshObjectRenderer.material.SetColor("_MainColor", pizzaSauceStats.FluidColorData.EvaluateColor());
            }
        }

        /// <summary>
        /// Fires raycast and stores hit info inside <see cref="hitInfo"/>.
        /// </summary>
        public void Raycast(Ray ray)
        {
            // Only colliders on the "Paintable" layer are hit; a miss leaves hitInfo without a
            // collider, which the paint and brush methods treat as nothing to do.
            Physics.Raycast(ray, out this.hitInfo, float.MaxValue, LayerMask.GetMask("Paintable"));
        }

        /// <summary>
        /// Updates <see cref="brushMeshObject"/> transform data.
        /// </summary>
        public void UpdateBrushMeshTransform()
        {
            if (this.hitInfo.collider == null)
            {
                return;
            }

            // Only x and z follow the hit point; the brush keeps its own height.
            var newPointPosition = this.brushMeshObject.transform.position.With(this.hitInfo.point.x, null, this.hitInfo.point.z);
            // Magnitudes are compared rather than positions, so the direction is kept from the
            // last move whenever the distance from the origin is about unchanged.
            if (!Mathf.Approximately(newPointPosition.magnitude, this.previousPointPosition.magnitude))
            {
                this.paintingDirection = newPointPosition - this.previousPointPosition;
            }

            // A zero direction would make LookRotation degenerate, so the brush stays put until
            // some movement has been recorded.
            if (this.paintingDirection.sqrMagnitude > Mathf.Epsilon)
            {
                this.brushMeshObject.transform.position = newPointPosition;
                this.brushMeshObject.transform.rotation = Quaternion.LookRotation(this.paintingDirection, Vector3.up);

                // The stored position is the brush's actual position after the move, which becomes
                // the origin for the next direction.
                this.previousPointPosition = this.brushMeshObject.transform.position;
            }
        }

        /// <summary>
        /// Attempts to paint on a <see cref="PaintData"/>,
        /// which is the main component of paintable areas with hit.collider.GetComponent of Raycast.
        /// If a pizza base paint data id is given and the hit <see cref="PaintData"/> does not match it, will not paint.
        /// </summary>
        /// <param name="pizzaBasePaintDataId">Nullable parameter that is only provided by a pizza base.</param>
        public void TryPaint(int? pizzaBasePaintDataId = null, bool shouldUsePizzaSauceStainBrushData = false)
        {
            if (this.hitInfo.collider == null)
            {
                return;
            }

            var paintData = this.hitInfo.collider.GetComponent<PaintData>();

            // With a pizza base id, painting is allowed only on a PaintData with that same id;
            // without an id, any hit collider, with or without PaintData, may be painted.
            if ((paintData == null && pizzaBasePaintDataId != null) ||
                 (paintData != null && pizzaBasePaintDataId != null && paintData.Id != pizzaBasePaintDataId.GetValueOrDefault()))
            {
                return;
            }

            // A temporary texture is taken on every path and each path releases it, including the
            // deferred callback below.
            var tempRenderTexture = RenderTexture.GetTemporary(this.maskRenderTextureSize, this.maskRenderTextureSize, 0, RenderTextureFormat.ARGB32);
            // The brush is placed slightly above the hit point and paints straight down onto the
            // surface.
            var brushPosition = this.hitInfo.point + (Vector3.up * 0.1f);
            var brushData = shouldUsePizzaSauceStainBrushData ? this.pizzaSauceStainBrushData : this.brushData;
            var paintInfoData = new PaintInfoData(this.hitInfo,
                                                   brushData,
                                                   brushPosition,
                                                   Vector3.down,
                                                   null,
                                                   paintData?.Id);

            // Stain painting skips the brush mask and overlap check entirely and paints directly.
            if (shouldUsePizzaSauceStainBrushData)
            {
                LanleTix.Singleton<PaintManager>.Me.Paint(paintInfoData, ref tempRenderTexture, false);
                this.UpdateMaterials();

                tempRenderTexture.Release();

                return;
            }

            // Without the ratio check, the brush mask is still rendered and combined so the result
            // mask stays current, then the painted mask is drawn at once.
            if (this.enableProcessRatioThreshold == false)
            {
                LanleTix.Singleton<PaintManager>.Me.Paint(paintInfoData, ref tempRenderTexture, true);
                Graphics.Blit(tempRenderTexture, this.brushMaskRenderTexture);
                this.UpdateMaskRatioThreshold();
                // The brush's yaw orients the stroke; the angle is reset to 0 afterwards because
                // the draw material is shared through the PaintManager singleton.
                LanleTix.Singleton<PaintManager>.Me.DrawMaterial.SetFloat("_Angle", this.brushMeshObject.transform.rotation.eulerAngles.y);
                LanleTix.Singleton<PaintManager>.Me.Paint(paintInfoData, ref tempRenderTexture, false);
                LanleTix.Singleton<PaintManager>.Me.DrawMaterial.SetFloat("_Angle", 0);
                this.UpdateMaterials();
                tempRenderTexture.Release();

                return;
            }

            // The overlap check runs only on even frames, and each check waits a frame for the GPU
            // readback, so at most about one readback is pending at a time; odd frames paint
            // nothing.
            if (Time.frameCount % 2 == 0)
            {
                LanleTix.Singleton<PaintManager>.Me.Paint(paintInfoData, ref tempRenderTexture, true);
                Graphics.Blit(tempRenderTexture, this.brushMaskRenderTexture);
                this.UpdateMaskRatioThreshold();
                StartCoroutine(this.GetMasksRatioThreshold(() =>
                {
                    // The stroke is committed only when the averaged overlap from the readback
                    // exceeds ratioThreshold.
                    if (this.OutputData > this.ratioThreshold)
                    {
                        LanleTix.Singleton<PaintManager>.Me.DrawMaterial.SetFloat("_Angle", this.brushMeshObject.transform.rotation.eulerAngles.y);
                        LanleTix.Singleton<PaintManager>.Me.Paint(paintInfoData, ref tempRenderTexture, false);
                        LanleTix.Singleton<PaintManager>.Me.DrawMaterial.SetFloat("_Angle", 0);
                        this.UpdateMaterials();
                    }

                    // Released here, not after StartCoroutine, because the callback still uses the
                    // texture one frame later.
                    tempRenderTexture.Release();
                }));
            }
            else
            {
                tempRenderTexture.Release();
            }
        }

        /// <summary>
        /// Calculates combined mask between <see cref="brushMaskRenderTexture"/> and <see cref="PaintedMaskRenderTexture"/>.
        /// </summary>
        public void UpdateMaskRatioThreshold()
        {
            // Combines the fresh brush mask with the painted mask into the result mask that the
            // compute shader measures.
            this.combineMaskMaterial.SetTexture("_MainTex", this.brushMaskRenderTexture);
            this.combineMaskMaterial.SetTexture("_SecondTex", this.PaintedMaskRenderTexture);
            Graphics.Blit(this.brushMaskRenderTexture, this.resultMaskRenderTexture, this.combineMaskMaterial);
        }

        /// <summary>
        /// Dispatches <see cref="computeBuffer"/> and GPUs results, extracts it in the <see cref="outputData"/>.
        /// </summary>
        /// <param name="callback">Delegate that will be called after resulted data extraction.</param>
        /// <returns></returns>
        private IEnumerator GetMasksRatioThreshold(Action callback = null)
        {
            this.maskOverlapRatioShader.SetInt(INPUT_TEXTURE_RESOLUTION_PROPERTY_NAME, this.maskRenderTextureSize);
            this.maskOverlapRatioShader.SetTexture(this.shaderKernelIndex, MASK_TEXTURE_PROPERTY_NAME, this.resultMaskRenderTexture);
            this.maskOverlapRatioShader.SetBuffer(this.shaderKernelIndex, OUTPUT_DATA_PROPERTY_NAME, this.computeBuffer);
            // One group is dispatched per 64 pixels of texture width; the shader is expected to
            // write one value per group into the buffer.
            this.maskOverlapRatioShader.Dispatch(this.shaderKernelIndex, this.NumberOfThreadGroups, 1, 1);

            // Waits one frame before reading back so the dispatch has been submitted; GetData then
            // blocks until the results are available.
            yield return null;

            this.computeBuffer.GetData(this.outputData);
            callback?.Invoke();
        }

        /// <summary>
        /// Updates mesh mask.
        /// </summary>
        public void UpdateMaterials()
        {
            if (this.paintedMeshObjectRenderer != null)
            {
                // The stain mask is read from the painted mesh's material, where painting writes
                // it, and copied into PaintedMaskRenderTexture so the result meshes and the next
                // overlap check see the latest strokes.
                var stainMaskTexture = this.paintedMeshObjectRenderer.material.GetTexture("_StainMaskMap");
                var stainMaskNormalTexture = this.paintedMeshObjectRenderer.material.GetTexture("_StainMaskNormalMap");

                // Without a stain mask the previous painted mask is kept.
                if (stainMaskTexture != null)
                {
                    Graphics.Blit(stainMaskTexture, this.PaintedMaskRenderTexture);
                }

                this.resultMeshObjectRenderer.material.SetTexture("_FlowMap", stainMaskNormalTexture);
                this.resultMeshObjectRenderer.material.SetTexture("_HeightBlendMap", this.PaintedMaskRenderTexture);

                this.helperResultMeshObjectRenderer.material.SetTexture("_FlowMap", stainMaskNormalTexture);
                this.helperResultMeshObjectRenderer.material.SetTexture("_HeightBlendMap", this.PaintedMaskRenderTexture);

                // Keeps the combine material pointed at current textures for the next
                // UpdateMaskRatioThreshold.
                this.combineMaskMaterial.SetTexture("_MainTex", this.brushMaskRenderTexture);
                this.combineMaskMaterial.SetTexture("_SecondTex", this.PaintedMaskRenderTexture);

                this.normalHelperMeshObjectRenderer.material.SetTexture("_NormalMapMask", stainMaskTexture);
            }
        }

        /// <summary>
        /// Sets <see cref="PizzaBase"/> and makes sure of correct reference up the hierarchy.
        /// </summary>
        /// <param name="pizzaBase">The pizza base.</param>
        public void SetOwnerPizza(PizzaBase pizzaBase)
        {
            this.OwnerPizzaBase = pizzaBase;
        }

        /// <inheritdoc cref="IPizzaComponent"/>
        public PizzaComponentSave Save()
        {
            return new PizzaSauceComponentSave(this);
        }

        /// <summary>
        /// Releases ComputeBuffer on destroy.
        /// </summary>
        private void OnDestroy()
        {
            if (this.computeBuffer != null)
            {
                // Compute buffers are not freed by garbage collection, so the buffer is released
                // explicitly.
                this.computeBuffer.Release();
            }

            if (this.combineMaskMaterial != null)
            {
                Destroy(this.combineMaskMaterial);
            }

            this.ReleaseRenderTexture(this.brushMaskRenderTexture);
            this.ReleaseRenderTexture(this.PaintedMaskRenderTexture);
            this.ReleaseRenderTexture(this.resultMaskRenderTexture);
        }

        /// <summary>
        /// Releases and destroys a render texture created by this component.
        /// </summary>
        /// <param name="renderTexture">The render texture.</param>
        private void ReleaseRenderTexture(RenderTexture renderTexture)
        {
            if (renderTexture != null)
            {
                renderTexture.Release();
                Destroy(renderTexture);
            }
        }
    }

    /// <summary>
    /// GUI debugging for controlled pizza sauce.
    /// </summary>
    [RequireComponent(typeof(PizzaSauceController))]
    public class PizzaSauceDebug : MonoBehaviour
    {
        private PizzaSauceController pizzaSauseController;

        void OnEnable()
        {
            this.pizzaSauseController = GetComponent<PizzaSauceController>();
        }

        void Update()
        {
            // Rays are cast from the main camera along its view direction each frame.
            var ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
            this.pizzaSauseController.Raycast(ray);
            this.pizzaSauseController.UpdateBrushMeshTransform();

            // Painting happens only while the walk/run button is held, with no pizza base id so
            // any paintable surface is accepted.
            if (Game.Input.WalkRun.GetButton(false, ""))
            {
                this.pizzaSauseController.TryPaint(null, false);
            }
        }
    }
}
