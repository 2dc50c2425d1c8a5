/*
 * Holds a share of virtual products and a quantity, and splits both evenly across its child
 * trigger components. Awake gives the sphere an id from a static counter, collects the active
 * child triggers and makes itself their owner. The VirtualProducts, Quantity, NotThis and
 * ownerTransporter setters then push their values into whichever triggers are in the list at that
 * moment. After StartFreeFall, a coroutine moves the sphere along gravity and widens it on each
 * fixed step until it is destroyed after a delay. Triggers report their removal back here, and
 * when none remain the transporter is told through SphereHit.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class VirtualProductSphere : MonoBehaviour
{
    /// <summary>
    /// Filled from localScale.x in Start; the growth limit in ContinueFall also checks only the x
    /// axis.
    /// </summary>
    [ReadOnly]
    public float startScale;
    public float maxScale = 4;
    /// <summary>
    /// Base growth per fixed step, set in Start: startScale 1, maxScale 4 and fixedDeltaTime 0.02
    /// give 0.06 per step.
    /// </summary>
    float growSpeed;
    /// <summary>
    /// Filled in Awake and shrunk by DestroyChildSphereTrigger; every per-trigger split below
    /// divides by its current count.
    /// </summary>
    List<VirtualProductSphereTrigger> triggers = new List<VirtualProductSphereTrigger>();
    Dictionary<ProductPartStats, float> virtualProducts = new Dictionary<ProductPartStats, float>();
    public float temperature;
    public float sphereFallMultiplier = 0.6f;
    VirtualProductTransporter myTransporter;

    public VirtualProductTransporter ownerTransporter
    {
        get
        {
            return myTransporter;
        }
        set
        {
            myTransporter = value;
            // Only triggers already in the list are told to ignore the owner's colliders, so this
            // must be set after Awake.
            if (ownerTransporter != null && ownerTransporter.infiniteProduct != null)
            {
                foreach (Collider tCol in ownerTransporter.infiniteProduct.PhysicsController.colliders)
                {
                    foreach (VirtualProductSphereTrigger vpst in triggers)
                    {
                        vpst.IgnoreCollisionWithOwner(tCol);
                    }
                }
            }
        }
    }

    public IReadOnlyList<VirtualProductSphereTrigger> Triggers => triggers;

    public Dictionary<ProductPartStats, float> VirtualProducts
    {
        get { return virtualProducts; }
        set
        {
            // The field now refers to the caller's dictionary, so the key swaps below modify that
            // same object.
            virtualProducts = value;

            // Clones are gathered first because the dictionary cannot be changed while its keys
            // are being enumerated.
            var proProductsToClone = new List<ProductPartStats>();
            foreach (var product in value.Keys)
            {
                var clonedProduct = product.Clone();
                proProductsToClone.Add(clonedProduct);

                // Each clone's flavour values are split per trigger: with 4 triggers, a flavour of
                // 2 becomes 0.5.
                foreach (var flavour in product.takenFlavours.Keys.ToList())
                    clonedProduct.takenFlavours[flavour] /= this.triggers.Count;
            }

            foreach (var itemToref in proProductsToClone)
            {
                // The original key is found by productID, so the swap relies on the IDs telling
                // keys apart.
                var originalProduct = this.virtualProducts.Keys.First(p => p.productID == itemToref.productID);
                var itemValue = this.virtualProducts[originalProduct];
                this.virtualProducts.Remove(originalProduct);
                this.virtualProducts.Add(itemToref, itemValue);
            }

            foreach (VirtualProductSphereTrigger trigger in this.triggers)
            {
                // Each trigger receives a new dictionary whose keys come from another Clone call,
                // so triggers do not share one dictionary.
                trigger.virtualProducts = this.virtualProducts.ToDictionary(entry => entry.Key.Clone(),
                                                           entry => entry.Value);
            }
        }
    }

    float quantity;
    public float Quantity
    {
        get { return quantity; }
        set 
        { 
            quantity = value;
            foreach (VirtualProductSphereTrigger vpst in triggers)
            {
                // Even split: a quantity of 12 with 3 triggers gives each trigger 4.
                vpst.quantity = quantity / triggers.Count;
            }
        }
    }

    public bool free;
    public bool removed;

    void Start()
    {
        startScale = transform.localScale.x;
        growSpeed = (maxScale - startScale) * Time.fixedDeltaTime;
    }

    Container notThis;
    public Container NotThis
    {
        get { return notThis; }
        set
        {
            notThis = value;

            // Assigning null clears only this sphere's field; the triggers keep their previous
            // notThis.
            if (value != null)
            {
                foreach (VirtualProductSphereTrigger vpst in this.triggers)
                {
                    vpst.notThis = value;
                }
            }
        }
    }
    public long individualID { get; private set; }

    /// <summary>
    /// Shared by all spheres, so ids start at 1 and rise with each Awake.
    /// </summary>
    static long lastID = 0;

    void Awake()
    {
        individualID = ++lastID;
        // Passing false skips inactive children, so they take no share of products or quantity.
        triggers = gameObject.GetComponentsInChildren<VirtualProductSphereTrigger>(false).ToList();
        foreach (VirtualProductSphereTrigger vpst in triggers)
        {
            vpst.Owner = this;
        }
    }

    public bool ContainsFluid => virtualProducts.Keys.Any(k => k.type.Is(ProductType.Liquid));

    public void OnEnable()
    {
        // Runs on every enable, so each enable adds this sphere's quantity to the transporter's
        // spheresCreated once more.
        StartCoroutine(huehue());
    }

    [ContextMenu("FreeSphere")]
    public void StartFreeFall(float gravitymult = 1f,float destroyTime = 3f)
    {
        free = true;
        StartCoroutine(FreeFall(gravitymult));
        // The object is removed after destroyTime seconds (3 by default), whether or not the fall
        // is still running.
        Destroy(this.gameObject, destroyTime);
    }

    public void ContinueFall(float gravityVelocity)
    {
        // The velocity is floored at 0.1 so the sphere keeps moving and growing even when it is
        // given zero.
        if(gravityVelocity < 0.1f)
        {
            gravityVelocity = 0.1f;
        }

        // With multiplier 0.6 and velocity 1, distance is 0.6: the sphere moves 0.6 ×
        // fixedDeltaTime × gravity and grows growSpeed + 0.6 in x and z.
        float distance = sphereFallMultiplier * gravityVelocity;

        transform.position += Time.fixedDeltaTime * Physics.gravity * distance;
      
        float growValue = growSpeed + (1 * distance);

        // Growth is skipped once the next step would reach maxScale, so the scale stops just below
        // it.
        if (transform.localScale.x + growValue < maxScale)
        {
            transform.localScale += new Vector3(growValue, 0, growValue);
        }
    }

    public IEnumerator FreeFall(float grav)
    {
        // The loop ends when the component is disabled or destroyed.
        while (this.isActiveAndEnabled)
        {
            ContinueFall(grav);
            yield return new WaitForFixedUpdate();
        }
    }

    IEnumerator huehue()
    {
        // Waiting until the end of the frame lets a quantity assigned right after instantiation be
        // counted.
        yield return new WaitForEndOfFrame();
        ownerTransporter.spheresCreated += this.quantity;
    }

    void OnDestroy()
    {
        ownerTransporter.spheresDestroyed++;
    }

    public void DestroyChildSphereTrigger(VirtualProductSphereTrigger vpst)
    {
        // Called by a trigger when it goes away; emptying the list ends the sphere.
        triggers.Remove(vpst);
        if (triggers.Count == 0)
        {
            ownerTransporter.SphereHit(this);
            Destroy(this.gameObject);
        }
    }
}
