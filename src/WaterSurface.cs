/*
 * Moves, shows and styles the fluid surface of a container. Init must run first: it records the
 * empty-level local height, caches components and the material, hides the surface, and derives
 * maxFluidHeight, which maps a quantity to a height as a fraction of FluidsMaxVolume. Leak points
 * report spills through the OnLeak methods, which keep only the largest distance; LateUpdate then
 * lowers the surface and hands the matching quantity to the owner or to another container.
 * ChangeHeight raises a target level that LateUpdate eases toward while it also offsets for
 * container tilt. Boil and UpdateLiquidVisuals drive particles, sound and tweened shader
 * properties.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using DarkTonic.MasterAudio;
using Object = UnityEngine.Object;

public class WaterSurface : MonoBehaviour
{
    /// <summary>
    /// Duration in seconds of every DOTween material tween below.
    /// </summary>
    public const float BlendPropertiesTime = 0.25f;
    public Renderer surfaceRenderer;
    public Renderer wallsRenderer;
    private float _startHeightOffset;
    private float maxFluidHeight;
    private Material surfaceMaterial;
    /// <summary>
    /// Renderer.material returns a per-renderer material instance, so tweens on it affect only
    /// these walls.
    /// </summary>
    private Material WallsMaterial => wallsRenderer != null ? wallsRenderer.material : null;
    public ParticleSystem BoilingParticles;
    public ParticleSystem SteamParticles;
    public ParticleSystem SparkParticles;
    public Transform centerPoint;
    [SerializeField]
    private ContainerContentCameraController containerContentCameraController;    
    public LiquidVisualsData LiquidVisualsData { get; private set; }
    public Collider waterSurfaceCollider;
    private RenderTexture renderTexture;
    [SerializeField]
    private GameObject middleLeakPoint;
    public List<WaterSurfaceLeakPoint> leakPoints;
    public List<WaterHeatTrigger> waterHeatTriggers;
    public float AngleMult = 0.45f;
    [HideInInspector]
    public IFluidContainer ownerContainer;
    private float _steamRateOverTimeRef;

    /// <summary>
    /// Flavour keys listed here mark a liquid as greasy in Boil.
    /// </summary>
    private readonly int[] GreasyFluidID = {2};
    public float AdditionalWaterLevelOffset { get; set; }

    public WaterSurfaceLeakController LeakController => leakController;

    public event Action<bool> OnActive;

    public bool Active
    {
        get { return surfaceRenderer.enabled; }
        // The getter reads the renderer state, so Active is whatever surfaceRenderer.enabled
        // currently is.
        set
        {
            surfaceRenderer.enabled = value;

            if (containerContentCameraController != null)
            {
                containerContentCameraController.SetMaskActive(value);
                surfaceMaterial.SetTexture("_Mask", containerContentCameraController.ContentRenderTexture);
            }

            waterSurfaceCollider.enabled = value;
            if (!value)
            {
                // Hiding puts the surface back at its empty level, upright, and sets the
                // container's fluid mass to 0.
                transform.localPosition = new Vector3(0, _startHeightOffset, 0);
                transform.localRotation = Quaternion.identity;
                if (ownerContainer != null)
                {
                    ownerContainer.PhysicsController.UpdateMass(0);
                }
            }

            foreach (WaterHeatTrigger wht in waterHeatTriggers)
            {
                wht.gameObject.SetActive(value);
            }

            // Deactivating the GameObject also stops LateUpdate, so leaks are not processed while
            // the surface is hidden.
            gameObject.SetActive(value);
            if (ownerContainer != null && ownerContainer.OwnHeatTriggerProperty != null)
            {
                // The container's own heat trigger is active only while the surface is hidden, and
                // the water heat triggers only while it is shown.
                ownerContainer.ChangeOwnHeatTriggerActiveState(!value);
            }

            if (OnActive != null)
            {
                OnActive(value);
            }
        }
    }

    public void Init(IFluidContainer c)
    {
        ownerContainer = c;
        // Local height of the empty surface; every fill height is measured from it.
        _startHeightOffset = transform.localPosition.y;
        waterSurfaceCollider = GetComponent<Collider>();
        waterHeatTriggers = new List<WaterHeatTrigger>(c.gameObject.GetComponentsInChildren<WaterHeatTrigger>());
        // Reading material creates an instance, and assigning it back keeps the renderer on the
        // same object that later tweens change.
        surfaceMaterial = surfaceRenderer.material;
        surfaceRenderer.material = surfaceMaterial;
        if (SteamParticles != null)
        {
            var emissionModule = SteamParticles.emission;
            // Base steam emission rate, which SetSteam scales by temperature.
            _steamRateOverTimeRef = emissionModule.rateOverTimeMultiplier;
        }

        // The surface starts hidden until fluid arrives.
        Active = false;
        foreach (WaterHeatTrigger g in waterHeatTriggers)
        {
            g.gameObject.SetActive(Active);
        }

        foreach (WaterSurfaceLeakPoint leakPoint in leakPoints)
        {
            if (leakPoint != null)
            {
                leakPoint.OwnerSurface = this;
                leakPoint.OwnerContainer = ownerContainer;
            }
        }

        leakController = ownerContainer.gameObject.GetComponentInChildren<WaterSurfaceLeakController>();
        gameObject.layer = LayerMask.NameToLayer("WaterSurface");
        if (middleLeakPoint != null && ownerContainer != null)
        {
            // Without a middle leak point, maxFluidHeight stays 0 and every quantity maps to zero
            // height.
            float middleOffset = Mathf.Abs(GetMiddleLeakPointOffset() - _startHeightOffset);
            maxFluidHeight = middleOffset;
        }
    }

    /// <summary>
    /// Climbs from the middle point's parent toward the container transform, stopping at the node
    /// whose parent is null, and returns the point's world y minus that node's world y: a point at
    /// 1.5 with the container at 1.0 gives 0.5.
    /// </summary>
    private float GetMiddleLeakPointOffset()
    {
        float middleLeakPointHeight = middleLeakPoint.transform.position.y;
        Transform parentTransform = middleLeakPoint.transform.parent;
        while (parentTransform != ownerContainer.gameObject.transform)
        {
            parentTransform = parentTransform.parent;
            if (parentTransform.parent == null)
            {
                break;
            }
        }

        middleLeakPointHeight -= parentTransform.transform.position.y;
        return middleLeakPointHeight;
    }

    private void OnDestroy()
    {
        containerContentCameraController?.SetMaskActive(false);
    }

    private float GetFluidHeightDiff(float q)
    {
        // Linear mapping: with max volume 2 and maxFluidHeight 0.4, a quantity of 0.5 gives a
        // height of 0.1.
        return (q / ownerContainer.FluidsMaxVolume) * maxFluidHeight;
    }

    private float GetFluidLeakQuantity(float heightDelta)
    {
        heightDelta = Mathf.Abs(heightDelta);
        float leakValue = ownerContainer.FluidsMaxVolume * (heightDelta / maxFluidHeight);
        if (leakValue > 0)
        {
            return leakValue;
        }
        return 0;
    }
    
    private void LateUpdate()
    {
        // With no leak points, both the level easing and the leak handling below are skipped.
        if (!leakPoints.Any())
        {
            return;
        }
        if (Active)
        {
            // Keeps the surface level in world space however the container tilts.
            transform.rotation = Quaternion.identity;

            if (ownerContainer != null && ownerContainer.BottomColliderProperty != null)
            {
                bool updateHeatTriggers = false;
                // The current fill above the empty level, with last frame's tilt offset added back
                // so it is not counted twice; the clamp turns negative values into 0.
                float containerInvertedRotationOffset = transform.position.y - (ownerContainer.gameObject.transform.position.y + _startHeightOffset + AdditionalWaterLevelOffset) + lastOffsetDueToRotation;
                containerInvertedRotationOffset = Mathf.Clamp(containerInvertedRotationOffset, 0, containerInvertedRotationOffset);
                // The bottom collider's world-space bounds reach lower as the container tilts, so
                // this gap grows with tilt and lowers the surface; it is stored for the next
                // frame.
                float containerRotationOffset =
                    (ownerContainer.BottomColliderProperty.transform.position.y -
                     ownerContainer.BottomColliderProperty.bounds.min.y) * AngleMult;
                float animatedHeightDelta = 0f;
                if (waterIsBeingPoured)
                {
                    float delta = this.desiredWaterLevel - containerInvertedRotationOffset;
                    float speed = 2;
                    // Moves a 2 × deltaTime fraction of the remaining gap each frame: a gap of 0.1
                    // at deltaTime 0.02 moves 0.004.
                    animatedHeightDelta = delta * Time.deltaTime * speed;
                    animatedHeightDelta = animatedHeightDelta > delta ? delta : animatedHeightDelta;
                    waterHeatTriggers.ForEach(p => p.UpdateWaterHeatTriggerHeight());
                    // Below 0.001 the pour counts as finished, and the heat triggers are updated
                    // again after the final position is set.
                    if (Mathf.Abs(delta) < 0.001f)
                    {
                        waterIsBeingPoured = false;
                        updateHeatTriggers = true;
                    }
                }

                transform.position = new Vector3(transform.position.x, ownerContainer.gameObject.transform.position.y + _startHeightOffset + AdditionalWaterLevelOffset + containerInvertedRotationOffset + animatedHeightDelta - containerRotationOffset, transform.position.z);
                if (updateHeatTriggers)
                {
                    updateHeatTriggers = false;
                    waterHeatTriggers.ForEach(p => p.UpdateWaterHeatTriggerHeight());
                }

                lastOffsetDueToRotation = containerRotationOffset;
            }
        }

        if (maxLeak > 0)
        {
            // With a max volume of 1, the leak becomes the height of the whole current quantity,
            // so all contents leak and ChangeHeight resets the surface to empty.
            if (ownerContainer.FluidsMaxVolume == 1f)
            {
                maxLeak = GetFluidHeightDiff(ownerContainer.FluidsQuantity);
            }
            ChangeHeight(-maxLeak);
            // The owner is told the quantity equal to the lowered height.
            ownerContainer.OnFluidLeak(GetFluidLeakQuantity(maxLeak), leakController);
            maxLeak = 0;
        }

        if (maxLeakInside > 0)
        {
            float spillQuantity = GetFluidLeakQuantity(maxLeakInside);
            float maxContainerVolume = maxLeakInsideContainer.FluidsMaxVolume;
            float overflowedQuantity = spillQuantity;
            float maxContainerCurrentFluids = maxLeakInsideContainer.FluidsQuantity;
            // The transfer is capped by the free space in the target: with max 1, current 0.8 and
            // a spill of 0.5, only 0.2 moves. A full target yields no positive height, so nothing
            // moves.
            if ((maxContainerCurrentFluids + spillQuantity) > maxContainerVolume)
            {
                overflowedQuantity = maxContainerVolume - maxContainerCurrentFluids;
                overflowedQuantity = Mathf.Min(spillQuantity, overflowedQuantity);
            }
            
            float spillValue = GetFluidHeightDiff(overflowedQuantity);
            
            if (spillValue > 0)
            {
                ChangeHeight(-spillValue);
                if (transform.localPosition.y > (_startHeightOffset + AdditionalWaterLevelOffset) && !Active)
                {
                    Active = true;
                }
                // The products the owner gives up through OnFluidLeak are passed to the target's
                // surface, which adds them to that container.
                maxLeakInsideContainer.WaterSurface.OnLeakOtherInsideFromSource(ownerContainer.OnFluidLeak(overflowedQuantity, leakController), overflowedQuantity, ownerContainer);
            }
            
            // Cleared every frame, so each frame holds only that frame's largest report.
            maxLeakInside = 0;
        }
    }

    /// <summary>
    /// Largest reports since the last LateUpdate; smaller reports in the same frame are ignored.
    /// </summary>
    private float maxLeak;
    private float maxLeakInside;
    private IFluidContainer maxLeakInsideContainer;

    public void OnLeakFromSource(float distance)
    {
        if (distance > maxLeak)
        {
            maxLeak = distance;
        }
    }
    
    public void OnLeakOtherOutsideFromSource(float distance, IFluidContainer otherContainer)
    {
        if (distance > maxLeakInside)
        {
            maxLeakInside = distance;
            // The container of the largest inside report is the one that receives the spill.
            maxLeakInsideContainer = otherContainer;
        }
    }

    public void OnLeakOtherInsideFromSource(Dictionary<ProductPartStats, float> leakInfo, float quantity, IFluidContainer otherContainer)
    {
        // A null leak result adds nothing to this container.
        if (leakInfo != null)
        {
            ownerContainer.OnVirtualProductsHit(leakInfo, quantity, true, 0f);
        }
    }

    public void Boil(Container container)
    {
        float temperature = container.FluidsTemperature;

        // Counts liquid products that have at least one greasy flavour key.
        int greasyLiquidsCount = container.virtualProductPartStats.Where(value => value.type.Is(ProductType.Liquid)).Count
                                (value =>  value.takenFlavours.Any(x => GreasyFluidID.Any(y => x.Key == y)));
        
        // Total flavour count over all liquid products; zero when there is no liquid.
        int liquidProductFlavoursCount =  container.virtualProductPartStats.Where(value => value.type.Is(ProductType.Liquid)).Sum(value => value.takenFlavours.Count);        
        // Mixes units: the number of flavours is compared with the number of greasy products. One
        // liquid with a greasy and a plain flavour gives 2 − 1, which is clean; a liquid with only
        // a greasy flavour gives 1 − 1, which is not.
        bool isWaterClean = liquidProductFlavoursCount > 0 && liquidProductFlavoursCount - greasyLiquidsCount > 0;

        // While heated, steam starts above 40, sparks above 85 for greasy liquids, and boiling
        // with its sound above 95 for clean water.
        if (container.Heat > 0)
        {
            if (isWaterClean && temperature > 40)
            {
                SetSteam(ref SteamParticles, temperature, 40);
            }

            if (greasyLiquidsCount > 0 && temperature > 85 && SparkParticles != null && !SparkParticles.isPlaying)
            {
                SparkParticles.Play();
            }

            if (liquidProductFlavoursCount > 0 && (temperature > 95) && isWaterClean)
            {
                if (BoilingParticles != null && !BoilingParticles.isPlaying)
                {
                    BoilingParticles.Play();
                    MasterAudio.PlaySound3DAtTransform("Water_Boil", transform);
                }
            }
        }
        else
        {
            if (isWaterClean)
            {
                // Without heat, clean water keeps steam scaled by temperature, while sparks,
                // boiling and every sound on this transform stop.
                SetSteam(ref SteamParticles, temperature, 40);
            }

            if (SparkParticles != null)
            {
                SparkParticles.Stop();
            }

            if (BoilingParticles != null)
            {
                BoilingParticles.Stop();
                MasterAudio.StopAllSoundsOfTransform(transform);
            }
        }
    }

    private void SetSteam(ref ParticleSystem steam, float temperature, float treshold)
    {
        if (steam != null)
        {
            ParticleSystem.EmissionModule module = steam.emission;
            // Rate scales with the excess over the threshold: 60 against a threshold of 40 gives
            // half the base rate, and 80 gives the full base rate.
            module.rateOverTimeMultiplier = (temperature - treshold) * _steamRateOverTimeRef / treshold;
            if (!steam.isPlaying)
            {
                steam.Play();
            }
        }
    }

    public float GetHeight()
    {
        return transform.localPosition.y;
    }

    /// <summary>
    /// value is a height, or a quantity converted to one when the flag is set.
    /// </summary>
    public void ChangeHeight(float value, bool quantity = false)
    {
        if (quantity)
        {
            value = GetFluidHeightDiff(value); 
        }
        
        
        if (value > 0)
        {
            if (waterIsBeingPoured)
            {
                desiredWaterLevel += value;
            }
            else
            {
                // A new pour targets the height of the current FluidsQuantity plus the added
                // amount; during a pour, further additions stack onto the target.
                desiredWaterLevel = GetFluidHeightDiff(ownerContainer.FluidsQuantity) + value;
                waterIsBeingPoured = true;
            }
        }
        else
        {
            // A change of zero or less is applied at once to the local y, and NaN is ignored.
            if (!float.IsNaN(value))
            {
                if (ownerContainer.FluidsMaxVolume == 1f)
                {
                    // With a max volume of 1, any lowering empties the surface to its start level
                    // and cancels the pour.
                    desiredWaterLevel = 0;
                    waterIsBeingPoured = false;
                    transform.localPosition = new Vector3(transform.localPosition.x, _startHeightOffset + AdditionalWaterLevelOffset, transform.localPosition.z);
                    waterHeatTriggers.ForEach(p => p.UpdateWaterHeatTriggerHeight());
                    return;
                }

                if (desiredWaterLevel > 0)
                {
                    // The target drops by the same amount but not below 0.
                    desiredWaterLevel = Mathf.Clamp(desiredWaterLevel + value, 0, desiredWaterLevel);
                }
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + value, transform.localPosition.z);
                waterHeatTriggers.ForEach(p => p.UpdateWaterHeatTriggerHeight());                
            }
        }
    }

    private WaterSurfaceLeakController leakController;
    private float lastOffsetDueToRotation;

    private float desiredWaterLevel;
    private bool waterIsBeingPoured;

    /// <summary>
    /// The surface receives every property, while the walls receive only colour and transparency.
    /// </summary>
    public void UpdateLiquidVisuals(LiquidVisualsData visualsData)
    {
        ChangeLiquidMaterialProperties(surfaceMaterial, visualsData);
        UpdateLiquidWallsVisuals(visualsData);
    }

    private void UpdateLiquidWallsVisuals(LiquidVisualsData visualsData)
    {
        if (WallsMaterial == null)
        {
            return;
        }
        
        ChangeLiquidMaterialProperties(WallsMaterial, visualsData, false);
    }

    private void ChangeLiquidMaterialProperties(Material material, LiquidVisualsData visualsData, bool optionalProperties = true)
    {
        Color color = visualsData.Color;
        FluidData fluidData = visualsData.Data;

        // Without fluid data nothing is tweened, and LiquidVisualsData keeps its old value.
        if (fluidData == null)
        {
            return;
        }
        LiquidVisualsData = visualsData;
        material.DOColor(color, "_MainColor", BlendPropertiesTime);
        material.DOFloat(fluidData.DepthTransparency, "_DepthTransparency", BlendPropertiesTime);
        material.DOFloat(fluidData.ShoreFade, "_ShoreFade", BlendPropertiesTime);
        material.DOFloat(fluidData.ShoreTransparency, "_ShoreTransparency", BlendPropertiesTime);
        if (optionalProperties)
        {
            material.DOFloat(fluidData.SmallWavesTiling, "_SmallWavesTiling", BlendPropertiesTime);
            material.DOFloat(fluidData.LargeWavesTiling, "_LargeWavesTiling", BlendPropertiesTime);
            material.DOFloat(fluidData.OffsetSmallBigSmall, "_OffsetSmallBigSmall", BlendPropertiesTime);
            material.DOFloat(fluidData.OffsetSmallBigSmallBig, "_OffsetSmallBigSmallBig", BlendPropertiesTime);
            material.DOFloat(fluidData.SmallWavesSpeed, "_SmallWavesSpeed", BlendPropertiesTime);
            material.DOFloat(fluidData.LargeWavesSpeed, "_LargeWavesSpeed", BlendPropertiesTime);
            material.DOFloat(fluidData.Refraction, "_Refraction", BlendPropertiesTime);
        }
    }
    
    /// <summary>
    /// Editor action: gathers every leak point under the root in hierarchy order and links each
    /// point to its two neighbours in a ring; with 3 points, 0 → [1, 2], 1 → [2, 0], 2 → [0, 1]. It
    /// needs at least two points.
    /// </summary>
    [ContextMenu("Setup leak points")]
    private void SetupLeakPoints()
    {
        WaterSurfaceLeakPoint[] points = transform.root.GetComponentsInChildren<WaterSurfaceLeakPoint>();
        leakPoints.Clear();
        leakPoints.AddRange(points);

        for (int i = 0; i < leakPoints.Count; i++)
        {
            WaterSurfaceLeakPoint cLeakPoint = leakPoints[i];
            cLeakPoint.NeighnourLeakPoints = new WaterSurfaceLeakPoint[2];
            if (i == 0)
            {
                cLeakPoint.NeighnourLeakPoints[0] = leakPoints[i + 1];
                cLeakPoint.NeighnourLeakPoints[1] = leakPoints[leakPoints.Count - 1];
            }
            else if (i == leakPoints.Count - 1)
            {
                cLeakPoint.NeighnourLeakPoints[0] = leakPoints[0];
                cLeakPoint.NeighnourLeakPoints[1] = leakPoints[i - 1];
            }
            else
            {
                cLeakPoint.NeighnourLeakPoints[0] = leakPoints[i + 1];
                cLeakPoint.NeighnourLeakPoints[1] = leakPoints[i - 1];
            }
        }
    }
}
