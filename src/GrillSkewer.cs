/*
 * Grill skewer that plays its configured sounds before the base skewer attaches or detaches parts.
 * It also places each part along the attach point's forward axis. The offset comes from the part's
 * smallest bound size, measured with its rotation reset, or from a custom size for uncut parts. A
 * helper reports the largest single bound dimension among attached products.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using System;
using DarkTonic.MasterAudio;

public class GrillSkewer : Skewer
{
    [Header("Sounds")]
    [SerializeField] string attachSound;
    [SerializeField] float attachSoundDelay;
    [SerializeField] string detachSound;
    [SerializeField] float detachSoundDelay;

    // -----------------------------------------------------------------
    // Methods
    // -----------------------------------------------------------------
    
    public float GetBiggestAttachedProductSideValue()
    {
        // Empty skewers return 0 here because LINQ Max throws on an empty sequence.
        if (AttachedProducts.Count == 0)
        {
            return 0.0f;
        }

        // Every axis of every product goes into one list, so the result is the largest single
        // dimension; bounds 0.2×0.5×0.3 and 0.4×0.1×0.1 give 0.5.
        var sizes = new List<float>();
        foreach (var attachedProduct in AttachedProducts)
        {
            sizes.Add(attachedProduct.myRenderer.bounds.size.x);
            sizes.Add(attachedProduct.myRenderer.bounds.size.y);
            sizes.Add(attachedProduct.myRenderer.bounds.size.z);
        }

        return sizes.Max();
    }

    // -----------------------------------------------------------------
    // Overrides
    // -----------------------------------------------------------------

    public override Vector3 GetAttachPoint(ProductPart productPart, bool endPoint = true)
    {
        // Custom settings are only looked up while the part is uncut; once CutCount is above zero
        // the bounds size is always used.
        CustomSkewerSettings customSkewerSettings = null;
        if (productPart.Sliceable.CutCount == 0)
        {
            customSkewerSettings = productPart.GetComponent<CustomSkewerSettings>();
        }

        // Rotation is reset so the world bounds are measured as if the part were unrotated, then
        // restored on the following lines.
        var saveRotation = productPart.transform.rotation;
        productPart.transform.rotation = Quaternion.identity;

        var smallestSize = Mathf.Min(productPart.myRenderer.bounds.size.x, productPart.myRenderer.bounds.size.y,
            productPart.myRenderer.bounds.size.z);

        productPart.transform.rotation = saveRotation;

        // A zero CustomSize falls back to the bounds size. CustomSize.z 0.2 with attachPointScale
        // 1 and endPoint false gives an offset of 0.1 along forward.
        if (customSkewerSettings != null && customSkewerSettings.CustomSize != Vector3.zero)
        {
            return attachPoint.position + attachPoint.forward * (customSkewerSettings.CustomSize.z * (endPoint ? 1.0f : 0.5f) * attachPointScale);
        }
        else
        {
            return attachPoint.position + attachPoint.forward * (smallestSize * (endPoint ? 1.0f : 0.5f) * attachPointScale);
        }
    }

    protected override bool IsAttachPointInRange()
    {
        // In range while the attach point's local z has not passed maximalAttachPoint.
        return attachPoint.transform.localPosition.z <= maximalAttachPoint;
    }
    
    /// <inheritdoc />
    public override void AttachProductParts(List<ProductPart> productParts, System.Action onComplete = null)
    {
        // The sound is started before the base attach runs, with its own delay.
        MasterAudio.PlaySound3DAtVector3AndForget(attachSound, transform.position, pitch: 1, delaySoundTime: attachSoundDelay);
        
        base.AttachProductParts(productParts, onComplete);    
    }
    
    public override void DetachProductPart(ProductPart productPart, SpawnPoint detatchPosition)
    {
        MasterAudio.PlaySound3DAtVector3AndForget(detachSound, transform.position, pitch: 1, delaySoundTime: detachSoundDelay);
        base.DetachProductPart(productPart, detatchPosition);
    }
}
