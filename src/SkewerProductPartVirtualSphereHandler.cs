/*
 * Routes virtual product sphere hits to the product part given to Initialize. A collider counts as
 * a valid hit only if it belongs to that part. Initialize must be called before either sphere
 * method, because both use the part without a null check.
 */
using UnityEngine;

public class SkewerProductPartVirtualSphereHandler : MonoBehaviour, IVirtualSphereHitHandler
{
    #region Fields
    
    private ProductPart targetProductPart;
    
    #endregion
    
    
    #region Methods

    public void OnVirtualProductSphereHit(VirtualProductSphereTrigger sphere)
    {
        targetProductPart.OnVirtualProductSphereHit(sphere);
    }

    /// <summary>
    /// Checks the part's physics colliders first, then every trigger collider of each contains
    /// trigger, and returns false if none of them match.
    /// </summary>
    public bool IsSphereHitColliderValid(Collider collider)
    {
        if (targetProductPart.PhysicsController.colliders.Contains(collider))
        {
            return true;
        }

        foreach (ContainsTrigger containsTrigger in targetProductPart.PhysicsController.containsTriggers)
        {
            foreach (Collider containsTriggerCollider in containsTrigger.Triggers)
            {
                if (containsTriggerCollider == collider)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void Initialize(ProductPart productPart)
    {
        targetProductPart = productPart;
    }

    public void Deinitialize()
    {
        targetProductPart = null;
    }
    #endregion
}
