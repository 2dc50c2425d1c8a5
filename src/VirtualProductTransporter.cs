using System;
using UnityEngine;
using System.Collections.Generic;
using CS.GUI;
using System.Collections;
using LanleTix;
using static Configuration.StandsConfiguration;

/// <summary>
/// Class responsible for transporting <see cref="VirtualProductSphere"/>'s from their starting point.
/// </summary>
public class VirtualProductTransporter : MonoBehaviour
{
    /// <summary>
    /// Copied to each new sphere's triggers at creation; changing it later does not affect spheres
    /// already in flight.
    /// </summary>
    public bool ShouldSpheresTransportProduct { get; set; } = true;
    internal class SphereAndRigidbody
    {
        internal VirtualProductSphere sphere;
        internal Rigidbody rigidbody;
    }
    public Dictionary<ProductPartStats, float> currentProducts = new Dictionary<ProductPartStats, float>();
    /// <summary>
    /// Flag that controls whether new <see cref="VirtualProductSphere"/>'s are created or not.
    /// </summary>
    private bool createSpheres;
    /// <summary>
    /// Currently used <see cref="VirtualProductSphere"/>'s type.
    /// </summary>
    private VirtualProductSphereDataCell.VirtualSphereTypes virtualSphereTypes;
    /// <summary>
    /// The collection of spheres held by this <see cref="VirtualProductTransporter"/>.
    /// </summary>
    private List<SphereAndRigidbody> spheres = new List<SphereAndRigidbody>();
    /// <summary>
    /// The time it takes for a new <see cref="VirtualProductSphere"/> to be created.
    /// </summary>
    public float transportEmmisionRate = 0.1f;
    /// <summary>
    /// The visuals for the transported spheres.
    /// </summary>
    public ParticleSystem currentVisualParticle;
    /// <summary>
    /// This is the <see cref="InfiniteProduct"/> to use as a base for the <see cref="currentProducts"/>. Its stats are cloned into the <see cref="currentProducts"/>.
    /// </summary>
    [HideInInspector]
    public InfiniteProduct infiniteProduct;
    /// <summary>
    /// The corutine currently updating the position of the spheres.
    /// </summary>
    private Coroutine updateCorutine;
    /// <summary>
    /// The corutine currently creating new spheres.
    /// </summary>
    private Coroutine createCorutine;
    protected float quantityPerSphere;
    private float Temperature;
    public float spheresCreated;
    public float spheresRemovedAtContainer;
    public ulong spheresDestroyed;
    public void SetTemperature(float t)
    {
        Temperature = t;
    }
    public void ChangeQuantityPerSphere(float newQuantity)
    {
        quantityPerSphere = newQuantity;
    }
    /// <summary>
    /// The quantity of product this <see cref="VirtualProductTransporter"/> can use to create <see cref="VirtualProductSphere"/>'s.
    /// </summary>
    protected float Quantity { get; set; }
    /// <summary>
    /// Event that's called when some of the <see cref="Quantity"/> is used for new <see cref="VirtualProductSphere"/>'s.
    /// </summary>
    public event Action<float> QuantityLoss;
    /// <summary>
    /// Event that's called when the <see cref="Quantity"/> reaches 0. Useful to tell that this <see cref="VirtualProductTransporter"/> no longer works.
    /// </summary>
    public event Action QuantityEnd;
    /// <summary>
    /// The point from which all the particle effects begin. 
    /// </summary>
    [HideInInspector]
    public Transform particleStartPosition;
    public Container dontWorkWithThis;
    /// <summary>
    /// A predicate that decides if pour is being made, so to distiguish real pour from virtual particle pour
    /// </summary>
    public Func<bool> DoPourPredicate;
    /// <summary>
    /// Returns true if this <see cref="VirtualProductTransporter"/> has a visual particle and has been activated.
    /// </summary>
    public bool Active { get { return currentVisualParticle != null && active; } }
    private bool active;
    public bool recursiveParticles = false;
    protected bool infinite;
    private bool isSink = false;
    private void Start()
    {
        infiniteProduct = GetComponent<InfiniteProduct>();
        if (infiniteProduct != null)
        {
            SetupProducts();
        }
        isSink = GetComponentInParent<SinkDoubleTap>() != null;
    }
    protected virtual void SetupProducts()
    {
        currentProducts.Clear();
        // Each product is stored with weight 1.
        currentProducts.Add(infiniteProduct.stats.CloneToPartStats(infiniteProduct.ID, infiniteProduct.group.type, infiniteProduct.stats.quantity), 1f);
    }
    public void AddProducts(ProductPartStats productPartStats)
    {
        // Dictionary.Add throws if the same stats instance is added twice.
        currentProducts.Add(productPartStats, 1.0f);
    }
    public void SetProductsColor(Color newColor)
    {
        foreach (var item in currentProducts)
        {
            item.Key.color = newColor;
        }
    }

    /// <summary>
    /// Increments the <see cref="Quantity"/> of this <see cref="VirtualProductTransporter"/> and resets the corutine of creating new spheres to restart the transport process.
    /// </summary>
    public void RefreshQuantity(float quantityToAdd, VirtualProductSphereDataCell.VirtualSphereTypes desiredType)
    {
        Quantity += quantityToAdd;
        // Resets the per-sphere share to the whole new total, so the next sphere carries
        // everything left, e.g. 0.3 remaining plus 0.5 added makes one sphere of 0.8.
        quantityPerSphere = this.Quantity;
        // Every call outside visuals-only mode starts new coroutines; the id check in Co_FixedUpdate
        // stops the older update loop.
        createSpheres = true;
        virtualSphereTypes = desiredType;
        if (!isVisualsOnly)
        {
            updateCorutine = StartCoroutine(Co_FixedUpdate());
            createCorutine = StartCoroutine(CreateSpheresCoroutine(desiredType));
        }
    }
    public void SetParticleSystem(ParticleSystem particleSystem)
    {
        currentVisualParticle = particleSystem;
    }
    public ParticleSystem SetParticle(QualityVFXController vfxController, Transform startPoint, float quantity, float quantityPerSphere, float temperature, VirtualProductSphereDataCell.VirtualSphereTypes desiredType, Container notThis = null)
    {
        particleStartPosition = startPoint;
        Temperature = temperature;
        if (vfxController != null && currentVisualParticle == null)//if we have a vfx controller, than its probably a sauce-like object, so WE should select the VFX, not some controller from the inspector
        {
            currentVisualParticle = QualityManager.Me.CreateAndPlayParticle(vfxController, startPoint);
        }
        if (currentVisualParticle != null)
        {
            currentVisualParticle.EnableEmission(true, recursiveParticles);
            currentVisualParticle.Play();
        }
        this.Quantity = quantity;
        this.quantityPerSphere = quantityPerSphere;
        dontWorkWithThis = notThis;
        // A negative quantity means an endless pour that never decreases Quantity.
        infinite = quantity < 0;
        active = true;
        createSpheres = true;
        // Visuals-only mode keeps flags set so SwitchModeToVisualDefault can resume sphere
        // creation.
        virtualSphereTypes = desiredType;
        if (!isVisualsOnly)
        {
            createCorutine = StartCoroutine(CreateSpheresCoroutine(desiredType));
            updateCorutine = StartCoroutine(Co_FixedUpdate());
        }
        return currentVisualParticle;
    }
    /// <summary>
    /// When set, the pour only shows its visuals and creates no spheres
    /// </summary>
    bool isVisualsOnly = false;
    public void SwitchModeToVisualOnly()
    {
        isVisualsOnly = true;
        if (createCorutine != null)
            StopCoroutine(createCorutine);
        if (updateCorutine != null)
            StopCoroutine(updateCorutine);
    }
    public void SwitchModeToVisualDefault()
    {
        isVisualsOnly = false;
        // Restarts with the last sphere type used only if a pour is still running.
        if (createSpheres)
        {
            createCorutine = StartCoroutine(CreateSpheresCoroutine(virtualSphereTypes));
            updateCorutine = StartCoroutine(Co_FixedUpdate());
        }
    }
    /// <summary>
    /// Disables the corutine of creating new <see cref="VirtualProductSphere"/>'s.
    /// </summary>
    public void StopCreate()
    {
        createSpheres = false;
        RemoveParticles();
    }
    private float GetParticleGravityMultiplier()
    {
        float particleGravity = 1f;
        if (currentVisualParticle != null)
        {
            particleGravity = currentVisualParticle.main.gravityModifierMultiplier;
            if (currentVisualParticle.main.simulationSpeed != 0f)
                particleGravity = particleGravity * currentVisualParticle.main.simulationSpeed;
        }
        return particleGravity;
    }
    private ulong currentFixedUpdateId;
    /// <summary>
    /// Corutine that updates the position of all the spheres. 
    /// </summary>
    private IEnumerator Co_FixedUpdate()
    {
        // Only the newest loop keeps running; older ones end on their next step because the id no
        // longer matches.
        var thisId = ++currentFixedUpdateId;
        yield return new WaitForFixedUpdate();

        while (Active && thisId == currentFixedUpdateId)
        {
            for (int i = 0; i < spheres.Count; i++)
            {
                float pos = spheres[i].rigidbody.position.y;
                spheres[i].sphere.ContinueFall(GetParticleGravityMultiplier());
                // Spheres that drop below y = -2 are treated as lost and destroyed.
                if (pos < -2)
                {
                    SphereHit(spheres[i].sphere);
                }
            }
            yield return new WaitForFixedUpdate();
        }
        updateCorutine = null;
    }
    /// <summary>
    /// Corutine that creates a fixed amount of <see cref="VirtualProductSphere"/>'s per period of time.
    /// </summary>
    private IEnumerator CreateSpheresCoroutine(VirtualProductSphereDataCell.VirtualSphereTypes desiredType)
    {
        this.virtualSphereTypes = desiredType;
        // Stops once Quantity reaches 0 unless the pour is infinite.
        while (createSpheres && (infinite || Quantity > 0))
        {
            CreateSphere(desiredType);
            yield return new WaitForSeconds(transportEmmisionRate);
        }
        createCorutine = null;
    }
    private IEnumerator StopParticles(bool enable = false, float time = 3)
    {
        yield return new WaitForSeconds(time);
        if (currentVisualParticle != null && currentVisualParticle.gameObject.activeSelf)
            currentVisualParticle.EnableEmission(enable, recursiveParticles);
    }
    /// <summary>
    /// Deactivates this <see cref="VirtualProductTransporter"/>, stops the emission of the <see cref="currentVisualParticle"/>
    /// and lets all the current spheres fall freely.
    /// </summary>
    public void RemoveParticles(bool setNullParent = false)
    {
        active = false;
        // Stops both loops, so spheres no longer fall under this transporter and are handed to
        // free fall below.
        StopAllCoroutines();
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(StopParticles(false, 0.1f));
        }
        // Iterates a copy because freeing a sphere may change the list.
        foreach (var sphere in new List<SphereAndRigidbody>(spheres))
        {
            FreeSphere(sphere.sphere);
        }
        spheres.Clear();
    }
    private void FreeSphere(VirtualProductSphere sphere, float destroyTime = 3f)
    {
        sphere.StartFreeFall(GetParticleGravityMultiplier(), destroyTime);
    }
    public void SphereHit(VirtualProductSphere sphere)
    {
        sphere.removed = true;
        // Destroys the sphere only if this transporter still tracked it; freed spheres are left to
        // their own timed destruction.
        if (spheres.RemoveAll((s) => s.sphere == sphere) > 0)
            Destroy(sphere.gameObject);
    }
    /// <summary>
    /// Creates a <see cref="VirtualProductSphere"/> carrying a copy of the <see cref="currentProducts"/> and a share of the <see cref="Quantity"/>.
    /// </summary>
    public virtual void CreateSphere(VirtualProductSphereDataCell.VirtualSphereTypes desiredType = VirtualProductSphereDataCell.VirtualSphereTypes.Default)
    {
        if (infinite || Quantity > 0)
        {
            if (DoPourPredicate == null || DoPourPredicate())
            {
                // Throws if no template exists for the requested sphere type.
                var sphereModel = Game.KitchenServices.Stands.virtualProductSphereTemplates.Find(x => x.VirtualSphereType == desiredType).VirtualSpherePrefab;
                VirtualProductSphere virtualProductSphere;
                if (infiniteProduct != null)
                {
                    virtualProductSphere = GameObject.Instantiate(sphereModel, infiniteProduct.partSpawnPoint.position, Quaternion.identity).GetComponent<VirtualProductSphere>();
                }
                else
                {
                    virtualProductSphere = GameObject.Instantiate(sphereModel, particleStartPosition.position, Quaternion.identity).GetComponent<VirtualProductSphere>();
                }
                // Each sphere gets its own dictionary copy, so removing products from one sphere
                // does not touch the pourer.
                virtualProductSphere.VirtualProducts = new Dictionary<ProductPartStats, float>(currentProducts);
                virtualProductSphere.ownerTransporter = this;
                virtualProductSphere.temperature = Temperature;

                // The last sphere takes only what is left, e.g. Quantity 0.25 with 0.1 per sphere
                // gives 0.1, 0.1, then 0.05.
                var sphereQuantity = infinite ? quantityPerSphere : (Quantity - quantityPerSphere >= 0) ? this.quantityPerSphere : Quantity;
                virtualProductSphere.NotThis = this.dontWorkWithThis;
                virtualProductSphere.Quantity = sphereQuantity;
                spheres.Add(new SphereAndRigidbody() { sphere = virtualProductSphere, rigidbody = virtualProductSphere.GetComponent<Rigidbody>() });

                if (!ShouldSpheresTransportProduct)
                {
                    foreach (var trigger in virtualProductSphere.Triggers)
                    {
                        trigger.IsTransportingProduct = false;
                    }
                }
                if (infinite)
                {
                    if (GUIKitchen.Me.pouring)
                        GUIKitchen.Me.pouring.ReportDeltaInfinite(sphereQuantity, gameObject, true, new Dictionary<ProductPartStats, float>(currentProducts));
                }
                else
                {
                    Quantity -= sphereQuantity;
                    ReportDelta(sphereQuantity);
                    OnQuantityLoss(sphereQuantity);
                    // QuantityEnd fires on the sphere that empties the pourer, and creation stops
                    // at the next loop check.
                    if (Quantity <= 0)
                    {
                        if (QuantityEnd != null) { OnQuantityEnd(); }
                    }
                }
                if (PhysicManager.Me.GravityState == GravityState.NoGravity)
                {
                    FreeSphere(virtualProductSphere, 0.5f);
                }
            }
        }
    }

    public virtual void OnQuantityLoss(float quantityTaken)
    {
        if (QuantityLoss != null)
        {
            QuantityLoss(quantityTaken);
        }
    }
    protected virtual void OnQuantityEnd()
    {
        if (QuantityEnd != null)
        {
            QuantityEnd();
        }
    }
    /// <summary>
    /// Reports the quantity of products being transported as ProductPartStats by the pourer
    /// </summary>
    public void ReportDelta(float value)
    {
        var movable = GetComponentInParent<IMovable>();
        // Sink pours are never reported.
        if (movable != null && GUIKitchen.Me.pouring != null && GUIKitchen.Me.pouring != null && isSink == false)
        {
            GUIKitchen.Me.pouring.ReportDelta(value, movable, true, new Dictionary<ProductPartStats, float>(currentProducts));
        }
    }
    public void StopCurrentParticle()
    {
        currentVisualParticle?.Stop(true);
    }

    private void OnDestroy()
    {
        if (currentVisualParticle != null)
        {
            // Detached so the effect can fade for 1.5 s after this object is gone.
            currentVisualParticle.transform.SetParent(null);
            Destroy(currentVisualParticle.gameObject, 1.5f);
        }
        if (dontWorkWithThis != null)
        {
            RemoveParticles();
        }
    }
}
