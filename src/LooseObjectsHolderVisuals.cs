/*
 * Plays particle effects for a container's loose products and tints them to match the contents.
 * Holder add and removal events recompute a shared current colour from the held product groups.
 * Adding a product also reports the pour to the kitchen GUI and, for powdery products, starts an
 * insertion effect; removing one plays an ejection effect at its position. Insertion effects are
 * cloned from a template and ejection effects from the quality manager's VFX, and Update destroys
 * each once its particle systems have finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using LanleTix;
using static Configuration.BakingProductsStatsConfigurationNode;
using static Container;
using static UnityEngine.ParticleSystem;

public class LooseObjectsHolderVisuals : MonoBehaviour
{
    #region Constants

    [SerializeField]
    private int maximumInstancedOfParticles = 6;

    [SerializeField]
    private Vector3 insertionEffectPivot = new Vector3(0, .05f, 0);
    #endregion

    #region Fields

    [SerializeField]
    private LooseObjectsHolder looseObjectsHolder;
    
    [SerializeField]
    private ParticleSystem insertionParticlesTemplate;

    [SerializeField, EnumSubmenuDrawerProperty]
    private VFXType VFXParticleType;

    /// <summary>
    /// Cached VFX source from QualityManager, fetched on the first ejection.
    /// </summary>
    private QualityVFXController vFXController;
    #endregion
    
    #region Propeties

    private Color CurrentParticlesColor { get; set; }

    private List<ParticleSystem> ActiveParticleSystems { get; set; } = new List<ParticleSystem>();

    /// <summary>
    /// Ejection effects together with every particle system in them, so cleanup can wait for all of
    /// those systems to finish before destroying the root.
    /// </summary>
    [NonSerialized]
    private readonly List<VfxInstanceRecord> ejectionActiveParticles = new List<VfxInstanceRecord>();

    private class VfxInstanceRecord
    {
        public GameObject Root { get; }
        public List<ParticleSystem> ParticleSystems { get; }

        public VfxInstanceRecord(GameObject root, List<ParticleSystem> particleSystems)
        {
            Root = root;
            ParticleSystems = particleSystems;
        }
    }

    #endregion

    #region MonoBehaviour
    
    /// <summary>
    /// Subscriptions are skipped when no holder is assigned, matching the guarded removal in
    /// OnDestroy.
    /// </summary>
    protected virtual void Awake()
    {
        if ( looseObjectsHolder != null )
        {
            looseObjectsHolder.LooseProductAdded += HandleOnLooseProductAdded;
            looseObjectsHolder.LooseProductsRemoved += HandleOnLooseProductRemoved;
        }
    }

    protected virtual void Update()
    {
        TryRemoveInactiveParticles();
    }

    protected virtual void OnDestroy()
    {
        if ( looseObjectsHolder != null )
        {
            looseObjectsHolder.LooseProductAdded -= HandleOnLooseProductAdded;
            looseObjectsHolder.LooseProductsRemoved -= HandleOnLooseProductRemoved;
        }
    }
    #endregion

    #region Visuals

    public void TriggerInsertionEffect( Vector3 insertionPosition)
    {
        if(ActiveParticleSystems.Count > maximumInstancedOfParticles)
        {
            return;
        }
        ParticleSystem insertionParticles = CreateInsertionParticlesInstance(insertionParticlesTemplate, insertionPosition);
        insertionParticles.Play();

        ActiveParticleSystems.Add(insertionParticles);
    }

    public void TriggerEjectionEffect(Vector3 position)
    {
        PlayEjectionParticles(position);
    }
    
    private ParticleSystem CreateInsertionParticlesInstance(ParticleSystem template, Vector3 position)
    {
        // The instance is parented to this object, and its root and child systems all receive the
        // current colour.
        ParticleSystem instance = Instantiate(template, position, Quaternion.identity, transform);

        var childParticleSystems = instance.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem childParticleSystem in childParticleSystems)
        {
            SetupColorInSingleParticleSystem(childParticleSystem);
        }

        return instance;
    }
    
    private void PlayEjectionParticles(Vector3 position)
    {
        // Nothing plays when no VFX source is available; TryCreateEjectionVfxInstance logs an
        // error in that case.
        if (!TryCreateEjectionVfxInstance(position, out GameObject vfxInstance))
        {
            return;
        }

        var particleSystems = new List<ParticleSystem>();

        var rootParticleSystem = vfxInstance.GetComponent<ParticleSystem>();
        rootParticleSystem.EnableEmission(true);
        rootParticleSystem.Play();

        var childParticleSystems = rootParticleSystem.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem childParticleSystem in childParticleSystems)
        {
            // forceVisible sets the shared colour's alpha to 1, so the colour stays opaque for
            // later effects too.
            SetupColorInSingleParticleSystem(childParticleSystem, true);
        }

        particleSystems.Add(rootParticleSystem);
        particleSystems.AddRange(childParticleSystems);

        // Also tints the Brush under the effect with the same colour, searching inactive children
        // as well.
        rootParticleSystem.GetComponentInChildren<Brush>(true).SetupBrushColor(CurrentParticlesColor, BrushType.Draw);

        ejectionActiveParticles.Add(new VfxInstanceRecord(vfxInstance, particleSystems));
    }

    private bool TryCreateEjectionVfxInstance(Vector3 position, out GameObject result)
    {
        if(vFXController == null)
        {
            vFXController = QualityManager.Me.GetVFX(VFXParticleType);
        }

        result = null;
        if (vFXController != null)
        {
            // Clones the whole VFX object, so the cached source itself is never played or moved.
            result = Instantiate(vFXController.gameObject);
            result.transform.position = position;
        }
        else
        {
            Debug.LogError($"Failed to create vfx instance of type {VFXParticleType}");
        }

        return result != null;
    }
    #endregion
    
    #region Color Methods
    
    /// <summary>
    /// Writes the current colour into the start colour and into every colour key of the
    /// colour-over-lifetime and colour-by-speed gradients, leaving their alpha keys unchanged. The
    /// key arrays and gradients are assigned back so the changes reach the particle system.
    /// </summary>
    private void SetupColorInSingleParticleSystem(ParticleSystem particleSystem, bool forceVisible = false)
    {
        MainModule mainModule = particleSystem.main;
        if (forceVisible)
        {
            CurrentParticlesColor = CurrentParticlesColor.With(a: 1);
        }
        mainModule.startColor = CurrentParticlesColor;

        ColorOverLifetimeModule colorOverLifetimeModule = particleSystem.colorOverLifetime;
        Gradient gradient = colorOverLifetimeModule.color.gradient;
        GradientColorKey[] gradKeys = gradient.colorKeys;
        for (int i = 0; i < gradKeys.Length; i++)
        {
            gradKeys[i].color = CurrentParticlesColor;
        }

        gradient.colorKeys = gradKeys;
        colorOverLifetimeModule.color = gradient;

        ColorBySpeedModule colorBySpeedModule = particleSystem.colorBySpeed;
        Gradient gradientBySpeed = colorBySpeedModule.color.gradient;
        GradientColorKey[] gradKeysBySpeed = gradientBySpeed.colorKeys;
        for (int i = 0; i < gradKeysBySpeed.Length; i++)
        {
            gradKeysBySpeed[i].color = CurrentParticlesColor;
        }

        gradientBySpeed.colorKeys = gradKeysBySpeed;
        colorBySpeedModule.color = gradientBySpeed;
    }
    #endregion

    #region Particle Systems

    /// <summary>
    /// Insertion effects are dropped once they stop playing. Ejection effects are dropped once none
    /// of their systems is emitting or has live particles. The first loop steps its index back
    /// after a removal, and the second walks backwards, so neither skips an entry.
    /// </summary>
    private void TryRemoveInactiveParticles()
    {
        for (int index = 0; index < ActiveParticleSystems.Count; index++)
        {
            if(!ActiveParticleSystems[index].isPlaying)
            {
                Destroy(ActiveParticleSystems[index].gameObject);
                ActiveParticleSystems.RemoveAt(index);
                index--;
            }
        }
        
        for (int i = ejectionActiveParticles.Count - 1; i >= 0; i--)
        {
            if (!ejectionActiveParticles[i].ParticleSystems.Any(IsActive))
            {
                Destroy(ejectionActiveParticles[i].Root);
                ejectionActiveParticles.RemoveAt(i);
            }
        }

    }

    private bool IsActive(ParticleSystem particleSystem)
    {
        return particleSystem.isEmitting || particleSystem.particleCount > 0;
    }


    #endregion

    #region Handlers

    private void HandleOnLooseProductAdded(ProductPartLooseComponent looseComponent)
    {
        UpdateLooseProductsParticlesColor();

        // Pouring is reported only when this object sits under a Container.
        Container looseObjectContainerTarget = GetComponentInParent<Container>();

        if (looseObjectContainerTarget != null)
        {
            CS.GUI.GUIKitchen.Me.pouring.ReportPouring(looseObjectContainerTarget, looseComponent.TargetProductPart.stats.productID);
        }

        // Only powdery products get an insertion effect, placed at the product's position plus
        // insertionEffectPivot.
        if(looseComponent.IsPowdery)
        {
            TriggerInsertionEffect(looseComponent.transform.position + insertionEffectPivot);
        }
    }

    private void HandleOnLooseProductRemoved(ProductPartLooseComponent looseComponent)
    {
        UpdateLooseProductsParticlesColor();

        // The colour is recomputed first, so the ejection effect takes the colour of the products
        // that remain.
        TriggerEjectionEffect(looseComponent.transform.position);
    }
    #endregion
    
    #region Color
    
    /// <summary>
    /// Resets the colour to clear, then overwrites it for each held group. The result comes from
    /// the last group enumerated that has a product group or a custom colour entry, and for the
    /// same group a matching custom colour replaces the product group colour. With nothing held,
    /// the colour stays clear.
    /// </summary>
    private void UpdateLooseProductsParticlesColor()
    {
        // Without a ProductsManager, the previous colour is kept.
        if (ProductsManager.Me == null)
        {
            return;
        }
        
        var loose = looseObjectsHolder.LooseProductsAmountRead;
        CurrentParticlesColor = Color.clear;
        var productWeightSum = loose.Values.Sum();

        foreach ( var looseProductGroupPair in loose )
        {
            var productGroup = ProductsManager.Me.GetProductGroup(looseProductGroupPair.Key);
            if ( productGroup != null )
            {
                CurrentParticlesColor = productGroup.stats.color;
            }

            //NOTE for custom colour products based on each product group being baked (ID = GameState)
            var bakingProductStatsConfiguration = Game.Configurations.Baking.Products;
            foreach (BakingProductGroupCustomColour productGroupWithCustomColour in bakingProductStatsConfiguration.ProductGroupsWithCustomColours)
            {
                // Check if ProductGroupID match with customColourIDs
                if (productGroupWithCustomColour.ProductGroupID == looseProductGroupPair.Key)
                {
                    CurrentParticlesColor = productGroupWithCustomColour.CustomColour;
                }
            }
        }
    }
    #endregion
}
