/*
 * Tracks which loose product components are inside this trigger volume and keeps per-product
 * totals for other components to read. Each component is counted once per collider inside, so it
 * is added on its first collider and only scheduled for removal when its count falls below one.
 * Removal waits several frames, so a brief exit followed by re-entry keeps the product. Every add,
 * removal, destruction or stats change recomputes the totals and raises the matching event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using LanleTix;
using Configuration;


/// <summary>
/// Stores all the collider objects when they touch the container's surface.
/// </summary>
public class LooseObjectsHolder : MonoBehaviour, ILooseObjectsHolder
{
    #region Constants

    /// <summary>
    /// Number of end-of-frame waits before a removal pass runs.
    /// </summary>
    private const int FRAMES_DELAY_TO_REMOVE_PRODUCTS = 5;

    #endregion

    #region Fields

    [SerializeField]
    private float looseObjectRendererActivationSecondsDelay = 0.25f;
    
    #endregion

    #region Events

    public event System.Action<ProductPartLooseComponent> LooseProductAdded;

    public event System.Action<ProductPartLooseComponent> LooseProductsRemoved;

    public event System.Action<ProductPartLooseComponent> LooseProductPartStatsChanged;

    #endregion

    #region Properties
    
    List<ProductPartLooseComponent> LooseProducts { get; set; } = new List<ProductPartLooseComponent>();
    
    /// <summary>
    /// Number of this component's colliders currently inside the trigger.
    /// </summary>
    Dictionary<ProductPartLooseComponent, int> LooseProductsOccurrences { get; set; }
        = new Dictionary<ProductPartLooseComponent, int>();
    
    /// <summary>
    /// Summed quantity per product part ID, rebuilt by UpdateLooseComponentsAmount.
    /// </summary>
    Dictionary<int, float> LooseProductsAmount { get; set; } = new Dictionary<int, float>();

    /// <summary>
    /// Product part ID with the largest summed quantity, or -1 when nothing is held.
    /// </summary>
    public int MostQuantityProductID { get; private set; }
    
    public IReadOnlyList<ProductPartLooseComponent> LooseProductsRead => LooseProducts;

    public IReadOnlyDictionary<int, float> LooseProductsAmountRead => LooseProductsAmount;

    /// <summary>
    /// Lets only one delayed removal pass run at a time.
    /// </summary>
    private bool HasCoroutineForRemoveObjects { get; set; }
   
    #endregion

    #region MonoBehaviour
    
    protected virtual void OnTriggerEnter(Collider collider)
    {
        // Looks up the component on the collider or its parents, so several child colliders map to
        // one product.
        ProductPartLooseComponent looseComponent = collider.GetComponentInParent<ProductPartLooseComponent>();
        if ( looseComponent != null && !LooseProductsOccurrences.ContainsKey(looseComponent) )
        {
            AddLooseProduct(looseComponent);
        }
        else if ( looseComponent != null)
        {
            LooseProductsOccurrences[looseComponent] += 1;
        }
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        ProductPartLooseComponent looseComponent = collider.GetComponentInParent<ProductPartLooseComponent>();
        if ( looseComponent != null && LooseProductsOccurrences.ContainsKey(looseComponent))
        {
            LooseProductsOccurrences[looseComponent] -= 1;
            // Only a drop below one while no pass is pending starts a pass. Components reaching
            // zero later are still caught by that pass if it has not yet run its check.
            if (LooseProductsOccurrences[looseComponent] < 1 && !HasCoroutineForRemoveObjects)
            {
                Game.Coroutines.StartCoroutine(RemoveLooseProductsDelayed());
            }
        }
    }
    
    #endregion
    
    #region Loose Objects
    
    private IEnumerator RemoveLooseProductsDelayed()
    {
        HasCoroutineForRemoveObjects = true;
        
        for(int frameCounter = 0; frameCounter < FRAMES_DELAY_TO_REMOVE_PRODUCTS; ++frameCounter)
        {
            yield return new WaitForEndOfFrame();
        }

        // Removes each component whose count is still below one after the wait, so one that
        // re-entered is kept. The index steps back because removal shifts the list.
        for (int looseProductIndex = 0; looseProductIndex < LooseProducts.Count; looseProductIndex++)
        {
            ProductPartLooseComponent looseComponent = LooseProducts[looseProductIndex];
            if ( looseComponent != null && LooseProductsOccurrences[ looseComponent ] < 1 )
            {
                RemoveLooseProduct(looseComponent);
                looseProductIndex--;
            }
        }

        HasCoroutineForRemoveObjects = false;
    }

    private void AddLooseProduct(ProductPartLooseComponent looseComponent)
    {
        LooseProductsOccurrences.Add(looseComponent, 1);
        LooseProducts.Add(looseComponent);
        // The deformation renderer is enabled only after the configured delay, and only if the
        // component is still held then.
        Game.Coroutines.StartCoroutine(DelayedLooseComponentRendererActivation(looseComponent));
        looseComponent.SetLooseObjectsHolder( this );
        UpdateLooseComponentsAmount();
       
        LooseProductAdded?.Invoke(looseComponent);

        looseComponent.Destroyed += HandleOnLooseProductDestroyed;
        looseComponent.ProductPartStatsChanged += HandleOnLooseProductPartStatsChanged;
    }
    
    private void RemoveLooseProduct(ProductPartLooseComponent looseComponent)
    {
        LooseProductsOccurrences.Remove(looseComponent);
        LooseProducts.Remove(looseComponent);
        // The link is cleared only if it still points here, which leaves alone a component now
        // claimed by another holder.
        if(looseComponent.LooseObjectsHolder == this)
        {
            looseComponent.SetSurfaceDeformationRendererEnabled( false, true );
            looseComponent.SetLooseObjectsHolder( null );

        }
        UpdateLooseComponentsAmount();
        
        LooseProductsRemoved?.Invoke(looseComponent);

        // Unsubscribes, so a later destruction or stats change no longer reaches this holder.
        looseComponent.Destroyed -= HandleOnLooseProductDestroyed;
        looseComponent.ProductPartStatsChanged -= HandleOnLooseProductPartStatsChanged;
    }
    #endregion

    #region LooseProductComponent Handlers

    private void HandleOnLooseProductDestroyed(ProductPartLooseComponent looseComponent)
    {
        RemoveLooseProduct(looseComponent);
    }
    
    private void HandleOnLooseProductPartStatsChanged(ProductPartLooseComponent looseComponent)
    {
        UpdateLooseComponentsAmount();
        LooseProductPartStatsChanged?.Invoke(looseComponent);
    }
    #endregion

    private IEnumerator DelayedLooseComponentRendererActivation(ProductPartLooseComponent looseComponent)
    {
        yield return new WaitForSeconds(looseObjectRendererActivationSecondsDelay);

        if (looseComponent != null && LooseProducts.Contains(looseComponent))
        {
            looseComponent.SetSurfaceDeformationRendererEnabled(true, true);
        }
    }
    
    #region Rules
    
    /// <summary>
    /// Sums quantities per ID, then picks the ID with the largest total. Starting from
    /// float.MinValue lets the first entry win initially, and ties keep the ID enumerated first.
    /// Example: parts with ID 3 at 2.0 and 1.5 and ID 7 at 3.0 give totals of 3.5 and 3.0, so
    /// MostQuantityProductID is 3.
    /// </summary>
    private void UpdateLooseComponentsAmount()
    {
        MostQuantityProductID = -1;
        LooseProductsAmount.Clear();
        
        foreach (ProductPartLooseComponent looseProduct in LooseProducts)
        {
            var productPartID = looseProduct.TargetProductPart.ID;

            if (!LooseProductsAmount.ContainsKey(productPartID))
            {
                LooseProductsAmount.Add(productPartID, looseProduct.TargetProductPart.Quantity);
            }
            else
            {
                LooseProductsAmount[productPartID] += looseProduct.TargetProductPart.Quantity;
            }
        }
        
        var maybeCorrectQuantity = float.MinValue;

        foreach (var looseProductAmount in LooseProductsAmount)
        {
            var maybeCorrectAmount = looseProductAmount.Value;
            
            if (maybeCorrectAmount > maybeCorrectQuantity)
            {
                MostQuantityProductID = looseProductAmount.Key;
                maybeCorrectQuantity = maybeCorrectAmount;
            }
        }
    }
    #endregion
}
