/*
 * Turns a product part into a loose object that bursts into particles shortly after a throw
 * collision, unless a loose-objects holder has claimed it. On Start it subscribes to the part's
 * throw collisions and makes the part unclickable. OnDestroy reverses both and raises Destroyed.
 * SetLooseObjectsHolder records the holder and hides the surface deformation renderer, which
 * SetSurfaceDeformationRendererEnabled can later show, optionally growing it in with a tween.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using LanleTix;

[DisallowMultipleComponent]
public class ProductPartLooseComponent : MonoBehaviour
{
    public event Action<ProductPartLooseComponent> Destroyed;

    public event Action<ProductPartLooseComponent> ProductPartStatsChanged;

    [SerializeField]
    private bool isPowdery = true;

    [SerializeField]
    private ProductPart targetProductPart;

    [SerializeField]
    private MeshRenderer surfaceDeformationRenderer;

    [SerializeField]
    private float surfaceDeformationRendererScaleSeconds = 0.5f;

    [SerializeField]
    private ParticleSystem collisionParticleSystemPrefab;

    [SerializeField]
    private float destroyAfterCollisionSecondsDelay = 0.1f;

    public ProductPart TargetProductPart
    {
        get { return this.targetProductPart; }
    }
    
    /// <summary>
    /// Assumes targetProductPart is assigned and has at least one rigidbody.
    /// </summary>
    public Rigidbody Rigidbody
    {
        get { return this.targetProductPart.Rigidbodies[0]; }
    }
    
    public bool IsPowdery
    {
        get { return this.isPowdery; }
    }
    
    public ILooseObjectsHolder LooseObjectsHolder { get; private set; }
    
    /// <summary>
    /// Set while a delayed destruction is pending, so another collision can't schedule a second
    /// one.
    /// </summary>
    private bool IsDestroying { get; set; }

    private Tweener DeformationRendererTweener { get; set; }

    /// <summary>
    /// Swaps the part's stats and notifies ProductPartStatsChanged listeners.
    /// </summary>
    public void ChangeProductPartStats(ProductPartStats newProductPartStats)
    {
        this.targetProductPart.stats = newProductPartStats;
        this.ProductPartStatsChanged?.Invoke(this);
    }
    
    public void SetLooseObjectsHolder(ILooseObjectsHolder looseObjectsHolder)
    {
        // Hides the renderer and sets its scale to zero, ready for a later scaled enable.
        this.LooseObjectsHolder = looseObjectsHolder;

        if (this.surfaceDeformationRenderer != null)
        {
            this.surfaceDeformationRenderer.enabled = false;
            this.surfaceDeformationRenderer.transform.localScale = Vector3.zero;
        }
    }

    public void SetSurfaceDeformationRendererEnabled(bool enabled, bool scaleRenderer = false)
    {
        if (scaleRenderer && this.surfaceDeformationRenderer != null)
        {
            // Any running scale tween is stopped first, so two tweens never drive the scale at
            // once; enabling grows from zero to one, and disabling snaps to zero.
            this.DeformationRendererTweener?.Kill();

            if (enabled)
            {
                this.surfaceDeformationRenderer.transform.localScale = Vector3.zero;
                this.DeformationRendererTweener = this.surfaceDeformationRenderer.transform.DOScale(Vector3.one, 
                    this.surfaceDeformationRendererScaleSeconds);
            }
            else
            {
                this.surfaceDeformationRenderer.transform.localScale = Vector3.zero;
            }
        }
        
        // Enabling still runs when scaling was skipped; both branches check the renderer for
        // null.
        if (this.surfaceDeformationRenderer != null)
        {
            this.surfaceDeformationRenderer.enabled = enabled;
        }
    }
    
    protected virtual void Start()
    {
        if (this.targetProductPart != null)
        {
            this.targetProductPart.OnThrowCollisionEvent += this.HandleOnThrowCollisionEvent;

            this.targetProductPart.CanBeClicked = false;
        }
    }
    
    protected virtual void OnDestroy()
    {
        if (this.targetProductPart != null)
        {
            this.targetProductPart.OnThrowCollisionEvent -= this.HandleOnThrowCollisionEvent;

            this.targetProductPart.CanBeClicked = true;
        }

        this.Destroyed?.Invoke(this);
    }

    private void HandleOnThrowCollisionEvent(Collision collision)
    {
        // Claimed parts and parts already pending destruction ignore collisions.
        if (this.targetProductPart == null || this.IsDestroying || this.LooseObjectsHolder != null)
        {
            return;
        }

        Game.Coroutines.StartCoroutine(this.DestroyAfterCollisionDelayed());
    }
    
    private IEnumerator DestroyAfterCollisionDelayed()
    {
        this.IsDestroying = true;
        
        yield return new WaitForSeconds(this.destroyAfterCollisionSecondsDelay);

        // Rechecked after the wait, because a holder may have claimed the part or the objects may
        // have been destroyed meanwhile.
        if (this.LooseObjectsHolder == null 
            && !this.gameObject.IsNull() && !this.targetProductPart.IsNull() 
            && !this.targetProductPart.gameObject.IsNull())
        {
            ParticleSystem.MainModule collisionPSMain =
                Instantiate(this.collisionParticleSystemPrefab, this.transform.position, this.transform.rotation)
                    .main;
                
            // The spawned particle object destroys itself once it stops.
            collisionPSMain.stopAction = ParticleSystemStopAction.Destroy;

            Destroy(this.targetProductPart.gameObject);
        }

        this.IsDestroying = false;
    }
}
