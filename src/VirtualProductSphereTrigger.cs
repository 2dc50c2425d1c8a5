/*
 * Decides where a falling virtual product sphere delivers its contents: into a Container it
 * enters, onto a ProductPart it touches, or to an IVirtualSphereHitHandler that accepts the
 * collider. The first container reached is remembered and judged by the sphere's direction and
 * height, and a 0.4 s fallback delivers to it if nothing else resolves the sphere first. Setting
 * sphereHitATrigger marks the sphere as finished; FixedUpdate then destroys it and OnDestroy
 * notifies the owner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class VirtualProductSphereTrigger : MonoBehaviour
{
    public VirtualProductSphere Owner
    {
        get { return owner; }
        set { owner = value; }
    }
    /// <summary>
    /// The transporter sets this to false for spheres that are only for show; such a sphere
    /// destroys itself on its first trigger contact without delivering anything.
    /// </summary>
    public bool IsTransportingProduct { get; set; } = true;
    private VirtualProductSphere owner;
    public float quantity;
    public Dictionary<ProductPartStats, float> virtualProducts = new Dictionary<ProductPartStats, float>();
    public Container containerHit;
    public Container notThis;
    public bool sphereHitOutside;
    public bool containerWasAlreadyHit;
    /// <summary>
    /// Doubles as the finished flag: once it is true, OnTriggerEnter ignores contacts and
    /// FixedUpdate destroys the sphere.
    /// </summary>
    public bool sphereHitATrigger;
    private bool deferredCancel;
    private Coroutine addingCorutine;
    public void IgnoreCollisionWithOwner(Collider c)
    {
        Physics.IgnoreCollision(c, GetComponent<Collider>());
    }

    private void OnTriggerEnter(Collider c)
    {
        if (!IsTransportingProduct)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        if (sphereHitOutside || sphereHitATrigger || owner.removed) { return; }
        // Once a container is recorded, a part with another owner sends the sphere into the
        // container. A part of that same container takes the contents itself when the container is
        // not fluid, or when the sphere is above the water surface.
        if (containerHit != null)
        {
            ProductPart productPart = MovableBackup.TryGetComponent<ProductPart>(c.gameObject);
            if (productPart != null)
            {
                var assignToSelf = true;
                if (productPart.Owner == containerHit)
                {
                    if (containerHit.IsAnyFluid && containerHit.water != null)
                    {
                        if (transform.position.y > containerHit.water.waterSurfaceCollider.bounds.max.y)
                        {
                            assignToSelf = false;
                        }
                    }
                    else
                    {
                        assignToSelf = false;
                    }
                }
                if (assignToSelf)
                {
                    AddSphereContainsToContainer(containerHit);
                }
                else
                {
                    AddSphereContainsToProduct(productPart);
                }
            }
            ContainsTrigger triger = c.gameObject.GetComponent<ContainsTrigger>();
            // Touching the recorded container's own trigger again is ignored. Any other collider
            // re-runs the container test, which starts another fallback timer.
            if (triger != null && triger.Container != null && triger.Container == containerHit)
            { return; }
            sphereHitContainer(containerHit);
            return;
        }
        if (c.gameObject.activeSelf && c != this && !sphereHitATrigger && !sphereHitOutside)
        {
            // Trigger colliders are examined only before a container is recorded; solid colliders
            // go to the product-part check instead.
            if (c.isTrigger && !containerWasAlreadyHit && containerHit == null)
            {
                ContainsTrigger triger = c.gameObject.GetComponent<ContainsTrigger>();
                var sphereHitHandler = MovableBackup.TryGetComponent<IVirtualSphereHitHandler>(c.gameObject);
                if (triger != null && triger.Container != null && triger.Container != notThis)
                {
                    DeferredSphereHit(triger.Container);
                    return;
                }
                if (sphereHitHandler != null && sphereHitHandler.IsSphereHitColliderValid(c))
                {
                    sphereHitHandler.OnVirtualProductSphereHit(this);
                    sphereHitATrigger = true;
                    return;
                }
            }
            else
            {
                TryHandleHitOnProductPart(c);
                return;
            }
        }
        else if (c.gameObject.layer == 0)
        {
            // Reached only for colliders on inactive GameObjects; layer 0 is Unity's Default
            // layer.
            sphereHitATrigger = true;
            return;
        }
    }
    private void TryHandleHitOnProductPart(Collider c)
    {
        ProductPart productPart = MovableBackup.TryGetComponent<ProductPart>(c.gameObject);
        var sphereHitHandler = MovableBackup.TryGetComponent<IVirtualSphereHitHandler>(c.gameObject);
        if (productPart != null)
        {
            AddSphereContainsToProduct(productPart);
        }
        else if (sphereHitHandler != null && sphereHitHandler.IsSphereHitColliderValid(c))
        {
            sphereHitHandler.OnVirtualProductSphereHit(this);
            sphereHitATrigger = true;
        }
        else if (c.gameObject.layer == 0)
        {
            sphereHitATrigger = true;
        }
    }
    private void FixedUpdate()
    {
        if (sphereHitATrigger)
        {
            GameObject.Destroy(gameObject);
        }
    }
    private void AddSphereContainsToContainer(Container ct)
    {
        // The guard lets a container receive a given sphere at most once, and setting the flag
        // schedules the sphere's destruction.
        if (!sphereHitATrigger)
        {
            sphereHitATrigger = true;
            ct.OnVirtualProductSphereHit(this);
        }
        addingCorutine = null;
    }
    private void AddSphereContainsToProduct(ProductPart pp)
    {
        // Unlike the container path, this leaves the flag unset, so the sphere stays alive until
        // RemoveContains empties it.
        if (!sphereHitATrigger)
        {
            pp.OnVirtualProductSphereHit(this);
        }
        addingCorutine = null;
    }
    public void DeferredSphereHit(Container ct)
    {
        sphereHitContainer(ct);
    }
    private IEnumerator FinishContains()
    {
        // A sphere that entered a container trigger without meeting any immediate condition is
        // delivered to the first recorded container here, unless it was resolved in the meantime.
        yield return new WaitForSeconds(0.4f);
        if (!sphereHitATrigger && containerHit)
        {
            AddSphereContainsToContainer(containerHit);
        }
    }
    private void sphereHitContainer(Container ct)
    {
        if (gameObject && !deferredCancel)
        {
            addingCorutine = StartCoroutine(FinishContains());
            if (containerHit == null)
            {
                containerHit = ct;
            }
            containerWasAlreadyHit = true;
            if (!sphereHitOutside)
            {
                Vector3 posdir = -transform.up;
                // Compares the sphere's downward axis with the container's right axis. A dot of 0
                // or more counts as falling in and below -0.1 as outside. Between those values,
                // the sphere is delivered only if it is below the container's origin.
                float dot = Vector3.Dot(ct.transform.right, posdir);
                if (dot >= 0f)
                {
                    // An empty non-fluid container takes the sphere at once, and an active fluid
                    // container only below its water surface top. In any other case the sphere
                    // must be below the container's origin.
                    if (!ct.IsAnyFluid && ct.parts.Count == 0)
                    {
                        AddSphereContainsToContainer(containerHit);
                        return;
                    }
                    else if (ct.water != null && ct.water.Active && ct.IsAnyFluid)
                    {
                        if (transform.position.y < ct.water.waterSurfaceCollider.bounds.max.y)
                        {
                            AddSphereContainsToContainer(containerHit);
                            return;
                        }
                    }
                    else if (transform.position.y < containerHit.transform.position.y)
                    {
                        AddSphereContainsToContainer(containerHit);
                        return;
                    }
                }
                else
                {
                    if (dot < -0.1)
                    {
                        // Ends the sphere without delivery and also stops the fallback timer from
                        // delivering.
                        sphereHitOutside = true;
                        sphereHitATrigger = true;
                        return;
                    }
                    else if (transform.position.y < containerHit.transform.position.y)
                    {
                        AddSphereContainsToContainer(containerHit);
                    }
                }
            }
        }
    }

    public void RemoveContains(ProductPartStats pps)
    {
        virtualProducts.Remove(pps);
        // Example: with two entries, removing one keeps the sphere and removing the second
        // finishes it. A call on an empty dictionary also finishes it.
        if (virtualProducts.Count == 0)
        {
            sphereHitATrigger = true;
        }
    }
    private void OnDestroy()
    {
        owner.DestroyChildSphereTrigger(this);
    }
}
