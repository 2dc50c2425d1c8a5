/*
 * Wraps a particle prefab tagged with a quality level and a VFXType, so QualityManager can filter
 * and spawn it. It also offers helpers to recolor it, set up a painting brush, toggle looping or
 * emission on all nested systems, and destroy itself once a per-system condition holds. Awake
 * caches every ParticleSystem in the hierarchy, and the recursive helpers and the destroy
 * coroutine rely on that cache. A material instance created for coloring is owned by this object
 * and destroyed with it.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class QualityVFXController : MonoBehaviour
{
    public Material CreatedColorMaterialInstance { get; private set; }

    [SerializeField]
    private bool createColorMaterialInstance;
    [SerializeField]
    private float estimatedPrewarmTime;
    public QualityVFX VFXQualityLevel;
    [EnumSubmenuDrawerProperty]
    public VFXType VFXType;
    public ParticleSystem VFXParticle;
    public ParticleSystem VFXColoredParticle;
    public ParticleSystem VFXPaintingParticles;

    public float EstimatedPrewarmTime
    {
        get
        {
            return estimatedPrewarmTime;
        }
    }

    private ParticleSystem[] NestedParticleSystems { get; set; }

    public ParticleSystem GetParticleSystem()
    {
        // A Custom-level controller can point at a separate system; otherwise the required
        // component on this object is returned.
        if (VFXQualityLevel == QualityVFX.Custom && VFXParticle != null)
        {
            return VFXParticle;
        }
        return GetComponent<ParticleSystem>();
    }

    public void SetupParticleSystemColor(Color color)
    {
        if (VFXColoredParticle == null)
        {
            throw new NullReferenceException("VFXColoredParticle in " + name + " is null");
        }
        var vfxRenderer = VFXColoredParticle.GetComponent<Renderer>();
        // Alpha is forced to 1 for the visible colors and 0 for the scattering color, whatever the
        // input alpha.
        var visibleColor = new Color(color.r, color.g, color.b, 1);
        var invisibleColor = new Color(color.r, color.g, color.b, 0);

        // Reading renderer.material clones the material for this renderer, and the clone is cached
        // so later calls reuse it. Without the flag, sharedMaterial is edited, which changes every
        // renderer using it.
        if (createColorMaterialInstance && CreatedColorMaterialInstance == null)
        {
           CreatedColorMaterialInstance = vfxRenderer.material;
        }
        var material = CreatedColorMaterialInstance ?? vfxRenderer.sharedMaterial;
        material.SetColor("_Color", visibleColor);
        material.SetColor("_SpecColor", visibleColor);
        material.SetColor("_DiffuseScatteringColor", invisibleColor);
    }

    public void SetupPaintingParticle(Color color, BrushType type)
    {
        if (VFXPaintingParticles == null)
        {
            throw new NullReferenceException("VFXPaintingParticles in " + name + " is null");
        }

        VFXPaintingParticles.GetComponent<Brush>().SetupBrushColor(color, type);
    }

    public void SetLoopEnabledRecursive(bool loopEnabled)
    {
        foreach (var particleSystem in NestedParticleSystems)
        {
            if (particleSystem == null)
                continue;
            var main = particleSystem.main;
            main.loop = loopEnabled;
        }
    }

    public void SetEmissionEnabledRecursive(bool enabled)
    {
        foreach (var particleSystem in NestedParticleSystems)
        {
            if (particleSystem == null)
                continue;
            var emission = particleSystem.emission;
            emission.enabled = enabled;
        }
    }

    public void SetDestroyWhenNoParticles(System.Action destroyed)
    {
        StartCoroutine(DestroyByPredicateCoroutine(particleSystem => particleSystem.particleCount == 0, destroyed));
    }

    public void SetDestroyByPredicate(Predicate<ParticleSystem> predicate, Action destroyed)
    {
        StartCoroutine(DestroyByPredicateCoroutine(predicate, destroyed));
    }

    protected virtual void Awake()
    {
        // Includes this object's own ParticleSystem plus its active children. Systems added later
        // are not in the cache.
        NestedParticleSystems = GetComponentsInChildren<ParticleSystem>();
    }

    protected virtual void OnDestroy()
    {
        // Only the copy made in SetupParticleSystemColor is destroyed here.
        if (CreatedColorMaterialInstance != null)
        {
            Destroy(CreatedColorMaterialInstance);
        }
    }

    private IEnumerator DestroyByPredicateCoroutine(Predicate<ParticleSystem> predicate, System.Action destroyed)
    {
        bool isValidForAll = false;
        // Checks every cached system each frame, skipping destroyed ones, and yields at least one
        // frame before destroying, even if the predicate already holds.
        while (!isValidForAll)
        {
            isValidForAll = true;
            foreach (var particleSystem in NestedParticleSystems)
            {
                if (particleSystem == null)
                    continue;
                if (!predicate(particleSystem))
                {
                    isValidForAll = false;
                }
            }
            yield return null;
        }
        // Destroy takes effect at the end of the frame, so the callback still runs after this
        // call.
        Destroy(gameObject);
        destroyed?.Invoke();
    }
}
