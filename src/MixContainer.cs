/*
 * Turns a blender container's mixing on and off and drives its visuals. StartMix and EndMix switch
 * the mixer flags, the main spawn point's mixer state, the particles, the cap and a tweened blade
 * speed. StartMix ensures a kinematic Rigidbody on the blades, and EndMix destroys it, so the
 * FixedUpdate blade spin runs only between those calls. While mixing, Update advances mix time,
 * scrolls the glass material's _FullMap offset and turns the water surface and, unless that is
 * turned off, its walls. Fluid-producing parts raise or lower a target volume as they attach or
 * detach.
 */
using UnityEngine;
using System;
using DG;
using Baking;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LanleTix;

public class MixContainer : Container, IProductPartMixer
{
    /// <summary>
    /// Draws stains into stainsAlbedo. Each stain and two copies shifted one unit on x are parented
    /// under a disabled orthographic camera and rendered, so a stain crossing a side edge also
    /// appears at the opposite edge of the repeating texture. InitStainSystem must run before the
    /// coroutine, because AddStain uses the camera and the layer.
    /// </summary>
    [Serializable]
    public class StainsSystem
    {
        #region Public

        public Rect stainsRect;
        public List<GameObject> stainsTemplates;
        public LayerMask stainsCameraCulling;

        internal RenderTexture stainsAlbedo;
        internal Camera stainsCamera;

        /// <summary>
        /// These curves map scaled elapsed time, (Time.time - start) * spawnRateTimeScale, to the
        /// minimum and maximum wait in seconds between stains.
        /// </summary>
        public AnimationCurve spawnRateMin;
        public AnimationCurve spawnRateMax;

		/// <summary>
		/// These use the same time input; their values are heights from 0 to 1 within the camera
		/// view, with 0 at the bottom edge.
		/// </summary>
		public AnimationCurve spawnHeightMin;
        public AnimationCurve spawnHeightMax;

        public float spawnRateTimeScale;
        /// <summary>
        /// Set by AddStainsCoroutine and read by AddStain, so stain heights follow the same clock
        /// as the spawn rate.
        /// </summary>
        private float startTime;
        #endregion

        #region Private

        private Color stainColor;
        private int layer;

        #endregion

        #region Params

        /// <summary>
        /// Y position of the stain camera; stains are placed within half a unit above or below it.
        /// </summary>
        public float cameraHeight;

        #endregion

        #region API

        /// <summary>
        /// Builds a 1024x1024 repeating render texture and a disabled orthographic camera at (0,
        /// cameraHeight, -1) looking along +z. Orthographic size 0.5 on a square target frames x
        /// and y within ±0.5 of the camera, a 1x1 window. Clearing only depth keeps earlier pixels
        /// between Render calls. The layer name is turned into the index applied to each stain.
        /// </summary>
        internal void InitStainSystem(string layer)
        {
            stainsAlbedo = new RenderTexture(1024, 1024, 16);
            stainsAlbedo.wrapMode = TextureWrapMode.Repeat;

            stainsCamera = new GameObject().AddComponent<Camera>();
            stainsCamera.transform.position = new Vector3(0f, cameraHeight, -1f);
            stainsCamera.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            stainsCamera.orthographic = true;
            stainsCamera.orthographicSize = 0.5f;
            stainsCamera.cullingMask = stainsCameraCulling;
            stainsCamera.clearFlags = CameraClearFlags.Depth;
            stainsCamera.backgroundColor = Color.black;
            stainsCamera.targetTexture = stainsAlbedo;
            stainsCamera.enabled = false;

            this.layer = LayerMask.NameToLayer(layer);
        }

        /// <summary>
        /// Only stains added afterwards take the new color; stains already spawned keep their own
        /// material color.
        /// </summary>
        internal void UpdateStainColor(Color stainColor)
        {
            this.stainColor = stainColor;
        }

        /// <summary>
        /// Adds one stain immediately, then waits a random time between the two curve values before
        /// the next one, looping until the coroutine is stopped. Example: curves giving 0.2 and 0.6
        /// at the current time mean the next stain comes 0.2 to 0.6 s later.
        /// </summary>
        internal IEnumerator AddStainsCoroutine(float startTime)
        {
            this.startTime = startTime;
            while (true)
            {
                AddStain();
                var spawnRateMinValue = spawnRateMin.Evaluate((Time.time - startTime) * spawnRateTimeScale);
                var spawnRateMaxValue = spawnRateMax.Evaluate((Time.time - startTime) * spawnRateTimeScale);
                yield return new WaitForSeconds(UnityEngine.Random.Range(spawnRateMinValue, spawnRateMaxValue));
            }
        }
        #endregion

        #region Lock

        /// <summary>
        /// Does nothing before InitStainSystem. It swaps in a fresh texture and destroys every
        /// stain under the camera, so the next Render starts from an empty set.
        /// </summary>
        internal void Clean()
        {
            if (stainsCamera != null)
            {
                UnityEngine.Object.DestroyImmediate(stainsAlbedo);
                stainsAlbedo = new RenderTexture(1024, 1024, 16);
                stainsAlbedo.wrapMode = TextureWrapMode.Repeat;

                // A new texture is created and set as the camera target, so later Render calls
                // draw into it.
                stainsCamera.targetTexture = stainsAlbedo;

                stainsCamera.transform.DestroyChildrenImmediate();
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Picks x and z within ±0.5, a random spin around z and a scale of 50 to 100% of the
        /// template. Example: cameraHeight 2 with height curves at 0.2 and 0.4 gives y between 1.7
        /// and 1.9, in the lower part of the 1.5 to 2.5 view.
        /// </summary>
        private void AddStain()
        {
            var ind = UnityEngine.Random.Range(0, stainsTemplates.Count);
            var stain = UnityEngine.Object.Instantiate(stainsTemplates[ind]);
            var spawnHeightMinValue = spawnHeightMin.Evaluate((Time.time - startTime) * spawnRateTimeScale);
            var spawnHeightMaxValue = spawnHeightMax.Evaluate((Time.time - startTime) * spawnRateTimeScale);
            var height = UnityEngine.Random.Range(spawnHeightMinValue, spawnHeightMaxValue) - 0.5f + cameraHeight;

            stain.transform.position = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), height, UnityEngine.Random.Range(-0.5f, 0.5f));
            stain.transform.rotation = Quaternion.Euler(0, 180, UnityEngine.Random.Range(0, 360));
            stain.transform.localScale *= UnityEngine.Random.Range(0.5f, 1f);

            // The copies sit one unit to the right and left, so a stain cut off at one side edge
            // continues at the other, matching the repeating wrap mode.
            var stainCopyRight = UnityEngine.Object.Instantiate(stain);
            stainCopyRight.transform.position = stain.transform.position - new Vector3(-1f, 0f, 0f);

            var stainCopyLeft = UnityEngine.Object.Instantiate(stain);
            stainCopyLeft.transform.position = stain.transform.position - new Vector3(1f, 0f, 0f);

            // Parenting under the camera lets Clean remove every stain with
            // DestroyChildrenImmediate; the copies sit under the main stain so they go with it.
            stain.transform.SetParent(stainsCamera.transform, true);
            stainCopyRight.transform.SetParent(stain.transform, true);
            stainCopyLeft.transform.SetParent(stain.transform, true);

            // Moves the stain and its copies onto the layer set in InitStainSystem.
            stain.SetLayerRecursive(layer);

            Color colorRandom =  new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
            stain.GetComponent<Renderer>().material.color = stainColor;
            stainCopyRight.GetComponent<Renderer>().material.color = stainColor;
            stainCopyLeft.GetComponent<Renderer>().material.color = stainColor;
            // Renders every stain still under the camera, old and new, because stains are kept as
            // children.
            stainsCamera.Render();
        }
        #endregion
    }

    public Renderer blenderGlassRenderer;
    /// <summary>
    /// A per-instance copy is made in Awake, so offset and blend changes do not affect the shared
    /// material.
    /// </summary>
    Material blenderGlassMaterial;

    public AnimationCurve rotateCurve;
    public float rotateMult;

    /// <summary>
    /// Grows while mixing and drives the _FullMap x offset. It is used modulo 1, so the texture
    /// scroll wraps; for example, 2.3 scrolls like 0.3.
    /// </summary>
    float blenderGlassMaterialOffsetX;

    /// <summary>
    /// Seconds of mixing, accumulated each frame while mixEnabled. StartMix resets it to zero only
    /// when the water is inactive.
    /// </summary>
    float mixStartTime;
    /// <summary>
    /// Set only when StartMix runs with parts inside; EndMix uses it to add a final half-width of
    /// scroll and then clears it.
    /// </summary>
    public bool mixEnabledSomethingInside;
    public bool mixEnabled;

    public float surfaceRotateMult;

    public Transform mixerBlades;
    Rigidbody mixerBladesRigidbody;
    public float mixerBladesSpeed;
    public float mixerBladesTweenTime;
    private float mixerBladesRotate;

    public GameObject mixerCap;

    [SerializeField]
    private ParticleSystem _mixParticles;

    /// <summary>
    /// Reports zero while no parts are inside, whatever targetVolume holds.
    /// </summary>
    private float TargetVolume
    {
        get
        {
            if (parts.Count > 0)
            {
                return targetVolume;
            }
            return 0f;
        }
    }

    public bool MixActive
    {
        get
        {
            return mixEnabledSomethingInside;
        }
    }

    /// <summary>
    /// Always reports zero heat.
    /// </summary>
    public override float Heat
    {
        get
        {
            return 0;
        }
    }

    float targetVolume;
    float targetVolumeCurrent;
    Color targetColor;

    [SerializeField]
    private bool avoidRotateWaterWalls;
    public Transform waterWalls;

    #region LifeCicle
    public override void Awake()
    {
        base.Awake();

        blenderGlassMaterial = UnityEngine.Object.Instantiate(blenderGlassRenderer.sharedMaterial);
        blenderGlassRenderer.material = blenderGlassMaterial;

        // When the water turns inactive, the glass and surface lose their stain textures.
        water.OnActive += Water_OnActive;
    }

    /// <summary>
    /// Clears _StainsAlbedo2 at once and fades _Blend over 0.8 s and _FullHeight over 0.5 s. It
    /// clears the glass _StainsAlbedo only when the height fade completes, so that texture stays
    /// while the height drops.
    /// </summary>
    private void Water_OnActive(bool isActive)
    {
        if (!isActive)
        {
            blenderGlassMaterial.SetTexture("_StainsAlbedo2", null);

            blenderGlassMaterial.DOFloat(0f, "_Blend", 0.8f);
            
            blenderGlassMaterial.DOFloat(0f, "_FullHeight", 0.5f).OnComplete(() =>  blenderGlassMaterial.SetTexture("_StainsAlbedo", null));
            
            water.surfaceRenderer.sharedMaterial.SetTexture("_StainsAlbedo", null);
        }
    }

    /// <summary>
    /// Only parts that turn into fluid when cut add their GToMl. The total is clamped to the
    /// remaining room, fluidsMaxVolume minus FluidsQuantity. Example: with a maximum of 1000 and
    /// 700 present, a target of 250 plus a 100 part gives 350, clamped to 300.
    /// </summary>
    protected override bool PartAttached(ProductPart pp)
    {
        if (pp.cutDestroyAndChangeToFluid)
        {
            targetVolume += pp.GToMl;
            targetVolume = Mathf.Clamp(targetVolume, 0, fluidsMaxVolume - FluidsQuantity);
        }

        return base.PartAttached(pp);
    }

    /// <summary>
    /// Subtracts the same amount and clamps to between 0 and the remaining room, so the target
    /// never goes negative.
    /// </summary>
    protected override bool PartDetached(ProductPart pp)
    {
        if (pp.cutDestroyAndChangeToFluid)
        {
            targetVolume -= pp.GToMl;
            targetVolume = Mathf.Clamp(targetVolume, 0, fluidsMaxVolume - FluidsQuantity);
        }

        return base.PartDetached(pp);
    }

    public void StartMix()
    {
        var mixSp = MainSpawnPoint as MixContainerSpawnPoint;
        if (mixSp != null)
        {
            mixSp.IsMixerOn = true;
        }

        // Mix time restarts only when no water is active, so mixing over existing fluid continues
        // its curve and blend.
        if (parts.Count > 0)
        {
            if (!water.Active)
            {
                mixStartTime = 0f;
            }

            mixEnabledSomethingInside = true;
        }

        mixEnabled = true;

        if (_mixParticles != null)
        {
            _mixParticles.gameObject.SetActive(true);
            _mixParticles.Play();
        }

        // Tweens blade speed from its current value, so a restart during spin-down ramps up
        // without a jump.
        DOTween.To(x => mixerBladesRotate = x, mixerBladesRotate, mixerBladesSpeed, mixerBladesTweenTime);

        // Reuses a Rigidbody if one exists, otherwise adds one. It is made kinematic so
        // MoveRotation turns the blades without physics forces.
        mixerBladesRigidbody = mixerBlades.gameObject.GetComponent<Rigidbody>();
        if (mixerBladesRigidbody == null)
            mixerBladesRigidbody = mixerBlades.gameObject.AddComponent<Rigidbody>();
        
        mixerBladesRigidbody.isKinematic = true;

        mixerCap.SetActive(true);
    }

    public void EndMix()
    {
        var mixSp = MainSpawnPoint as MixContainerSpawnPoint;
        if (mixSp != null)
        {
            mixSp.IsMixerOn = false;
        }

        if (mixEnabledSomethingInside)
        {
            // Adds half a texture width of scroll over 2 s, and only after mixing with contents
            // inside.
            var end = blenderGlassMaterialOffsetX + 0.5f;
            DOTween.To(x => blenderGlassMaterialOffsetX = x, blenderGlassMaterialOffsetX, end, 2f);
        }

        mixEnabled = false;

        if (_mixParticles != null)
        {
            _mixParticles.gameObject.SetActive(false);
            _mixParticles.Stop();
        }

        mixEnabledSomethingInside = false;

        DOTween.To(x => mixerBladesRotate = x, mixerBladesRotate, 0f, mixerBladesTweenTime);
        // Removing the Rigidbody makes FixedUpdate stop turning the blades, even while the speed
        // tween toward zero is still running.
        UnityEngine.Object.Destroy(mixerBladesRigidbody);

        mixerCap.SetActive(false);
    }

    public override void Update()
    {
        base.Update();

        if (mixEnabled)
        {
            mixStartTime += Time.deltaTime;


            // Scroll per frame follows the curve at the current mix time, scaled by frame time;
            // the same amount times surfaceRotateMult turns the water, in degrees.
            float offset = rotateCurve.Evaluate(mixStartTime) * Time.deltaTime * rotateMult;
            blenderGlassMaterialOffsetX += offset;
            water.transform.Rotate(Vector3.up, offset * surfaceRotateMult, Space.World);//surface rotate

            if (!avoidRotateWaterWalls)
            {
                waterWalls.Rotate(Vector3.up, offset * surfaceRotateMult, Space.World);//Walls rotate
            }
        }

        if (blenderGlassMaterial != null)
        {
            if (water.Active)
            {
                // Reaches 1 after 0.1 s of mix time and stays there, because Lerp clamps its
                // factor.
                var blendFactor = Mathf.Lerp(0, 1, mixStartTime * 10);
                blenderGlassMaterial.SetFloat("_Blend", blendFactor);
            }

            blenderGlassMaterial.SetTextureOffset("_FullMap", new Vector2(blenderGlassMaterialOffsetX % 1, 0));
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (mixerBladesRigidbody != null)
        {
            // Adds mixerBladesRotate degrees about y every physics step, so the visible blade
            // speed depends on the fixed timestep.
            Vector3 rotationVector = mixerBladesRigidbody.rotation.eulerAngles;
            rotationVector.y += mixerBladesRotate;
            mixerBladesRigidbody.MoveRotation(Quaternion.Euler(rotationVector));
        }
    }
    #endregion
}
