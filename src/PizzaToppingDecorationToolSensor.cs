/*
 * Finds the topping mask colliders under the tool's spawn circle that belong to one given pizza
 * base. It does this only when a pizza base is set, not every frame.
 */
using Baking;
using UnityEngine;

public class PizzaToppingDecorationToolSensor : ToppingDecorationToolSensor
{
    private Pizza.PizzaBase pizzaBase;


    public void SetPizzaBase(Pizza.PizzaBase pizzaBase)
    {
        this.pizzaBase = pizzaBase;

        if (pizzaBase != null)
        {
            UpdateToppingMaskColliders();
        }
    }

    /// <summary>
    /// Overridden as empty so that no per-frame work runs; the masks are refreshed only through
    /// SetPizzaBase.
    /// </summary>
    protected override void Update()
    {
    }

    protected override void UpdateToppingMaskColliders()
    {
        CurrentToppingMaskColliders.Clear();

        // The cast starts half the spawn size above the reference point and sweeps downward with a
        // radius equal to the spawn size; hits beyond the length of the buffer are not returned.
        int numberOfCollisionHits =
            Physics.SphereCastNonAlloc(
                new Ray(ToppingMaskColliderRaycastTransform.position + Vector3.up * SpawnAreaSize * 0.5f,
                    Vector3.down),
                SpawnAreaSize, hits, ToppingMaskColliderRayLength, ToppingMaskColliderLayerMask);

        for (int i = 0; i < numberOfCollisionHits; i++)
        {
            RaycastHit currentRaycastHit = hits[i];
            ToppingMask toppingMask = currentRaycastHit.collider.GetComponentInParent<ToppingMask>();

            Pizza.PizzaBase toppingMaskOwnerPizzaBase = toppingMask?.GetComponentInParent<Pizza.PizzaBase>();

            // Masks under any other pizza are skipped, so only the given pizza limits where
            // particles spawn.
            if (toppingMaskOwnerPizzaBase != null && pizzaBase == toppingMaskOwnerPizzaBase)
            {
                CurrentToppingMaskColliders.Add(toppingMask.MaskCollider);
            }
        }
    }
}
