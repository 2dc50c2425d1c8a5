/*
 * Sauce machine vessel that tracks ingredient amounts by ID up to a capacity. Ingredients come
 * from virtual fluid sphere hits and from product parts entering its trigger or its loose-object
 * holder, and each part counts only once. Input that would overflow is scaled down proportionally,
 * and the total is recomputed and announced through IngredientsChanged after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PizzaSauceMachineContainer : MonoBehaviour, IVirtualSphereHitHandler
{
    /// <summary>
    /// Ingredient ID to amount; UpdateCurrentQuantityUnits keeps CurrentQuantityUnits equal to the
    /// sum of these values.
    /// </summary>
    public Dictionary<int, float> CurrentIngredients { get; private set; } = new Dictionary<int, float>();
    private HashSet<ProductPart> CurrentAttachedProductParts { get; set; } = new HashSet<ProductPart>();
    
    [SerializeField]
    private List<Collider> virtualSphereHitValidColliders;
    [SerializeField]
    private float maximumQuantityUnits = 2000f;

    public event IngredientAddedDelegate IngredientAdded;
    public event Action IngredientsChanged;

    private LooseObjectsHolder looseProductsHolder;

    /// <summary>
    /// Compared approximately because totals come from float sums and scaling.
    /// </summary>
    public bool IsFull => Mathf.Approximately(CurrentQuantityUnits, maximumQuantityUnits);
    public bool IsEmpty => Mathf.Approximately(CurrentQuantityUnits, 0f);
    public float CurrentQuantityUnits { get; private set; } = 0f;
    public float QuantityCanTake => Mathf.Clamp(maximumQuantityUnits - CurrentQuantityUnits, 0f, maximumQuantityUnits);

    public delegate void IngredientAddedDelegate(int ingredientID, float ingredientAmount);

    private void Awake()
    {
        looseProductsHolder = GetComponentInChildren<LooseObjectsHolder>();

        if (looseProductsHolder != null)
            looseProductsHolder.LooseProductAdded += AddLooseProduct;
    }

    public void Empty()
    {
        CurrentIngredients.Clear();
        UpdateCurrentQuantityUnits();
    }

    /// <summary>
    /// Destroys the objects of the attached parts and forgets them; ingredient amounts stay
    /// unchanged.
    /// </summary>
    public void DestroyProductParts()
    {
        foreach (var record in CurrentAttachedProductParts)
        {
            if (record != null && record.gameObject != null)
                Destroy(record.gameObject);
        }

        CurrentAttachedProductParts.Clear();
    }

    /// <summary>
    /// Adds within capacity: with capacity 2000 and 1800 held, input {A:300, B:100} totals 400 and
    /// is cut to 200, so ratio 0.5 adds 150 and 50. Empty or all-zero input and a full container
    /// return before the division.
    /// </summary>
    public void AddIngredientsQuantity(Dictionary<int, float> ingredients)
    {
        float sum = ingredients.Sum(element => element.Value);
        float poolSum = sum;

        if (CurrentQuantityUnits + sum > maximumQuantityUnits)
            sum = maximumQuantityUnits - CurrentQuantityUnits;

        if (sum <= 0f)
            return;

        float ratio = sum / poolSum;

        foreach (var ingredient in ingredients)
        {
            float quantity = ingredient.Value * ratio;

            CurrentIngredients.SafeAdd(ingredient.Key, quantity);
            IngredientAdded?.Invoke(ingredient.Key, quantity);
        }

        UpdateCurrentQuantityUnits();
    }

    public void SubtractVolume(float quantityUnits)
    {
        if (quantityUnits >= CurrentQuantityUnits)
        {
            Empty();
            return;
        }

        // Removes the same fraction of every ingredient: subtracting 250 from 1000 multiplies each
        // amount by 0.75.
        float mult = 1f - quantityUnits / CurrentQuantityUnits;

        // Iterates a copy of the keys, because writing through the indexer while enumerating the
        // dictionary would invalidate its enumerator.
        foreach (var ingredientId in new List<int>(CurrentIngredients.Keys))
            CurrentIngredients[ingredientId] *= mult;

        UpdateCurrentQuantityUnits();
    }

    /// <summary>
    /// Turns the sphere's contents into ingredient amounts scaled by its quantity; a mixture is
    /// expanded into its fluid ingredients instead of being added under one ID.
    /// </summary>
    public void OnVirtualProductSphereHit(VirtualProductSphereTrigger sphere)
    {
        Dictionary<int, float> tastes = new Dictionary<int, float>();

        foreach (var virtualProduct in sphere.virtualProducts)
        {
            if (virtualProduct.Key.productID == Constants.Me.fluidInfos.MixtureID)
            {
                foreach (var fluidIngredient in virtualProduct.Key.GetFluidIngredients(sphere.quantity))
                    tastes.SafeAdd(fluidIngredient.Key, fluidIngredient.Value);
            }
            else
            {
                tastes.SafeAdd(virtualProduct.Key.productID, virtualProduct.Value * sphere.quantity);
            }
        }

        AddIngredientsQuantity(tastes);
    }

    public bool IsSphereHitColliderValid(Collider collider) => virtualSphereHitValidColliders.Contains(collider);
     
    /// <summary>
    /// A part adds its condensed tastes only the first time it arrives.
    /// </summary>
    public void AddProductPart(ProductPart part)
    {
        if (CurrentAttachedProductParts.Contains(part)) return;
        CurrentAttachedProductParts.Add(part);

        AddIngredientsQuantity(part.CondenseTastes());
    }

    protected virtual void OnTriggerEnter(Collider collider)
    {
        var productPart = MovableBackup.TryGetComponent<ProductPart>(collider.gameObject, true);

        if (productPart != null && !CurrentAttachedProductParts.Contains(productPart))
        {
            AddProductPart(productPart);
        }
    }

    private void AddLooseProduct(ProductPartLooseComponent looseComponent)
    {
        if (looseComponent != null && looseComponent.TargetProductPart != null)
        {
            AddProductPart(looseComponent.TargetProductPart);
        }
    }

    private void UpdateCurrentQuantityUnits()
    {
        CurrentQuantityUnits = CurrentIngredients.Sum(element => element.Value);
        IngredientsChanged?.Invoke();
    }
}
