/*
 * Tracks what a bemar holds: a product or sauce ID, its cut type, its current grams and the cap
 * for that contents. CanAddProduct guards every add; TryAddIngredient then sets up an empty bemar
 * through Init or adjusts the grams through ChangeGramsWeight, and TakeOutIngredient removes grams
 * the same way. Falling to zero grams calls ClearContains. Changes raise OnContainsSet,
 * OnQuantityChanged and OnCleared, which BemarBase forwards to the visuals, and the static
 * ProductAdded reports each successful add. An unlocked InfiniteBemarPizzaPerk pins the grams at
 * the maximum.
 */
using Pizza.Saves;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WI;

namespace Pizza
{
    public class BemarContainsComponent : MonoBehaviour, IBemarComponent, IVirtualSphereHitHandler
    {
        /// <summary>
        /// Source tag passed through to ProductAdded, so listeners can tell how an add happened.
        /// </summary>
        public enum AddType
        {
            FromCutter,
            Load,
            ByHand,
            Debug,
            FromSauceMachine,
            FromTutorial,
        }

        public event Action<BemarBase, int, BemarInsidesType, float> OnContainsSet;
        public event Action<BemarInsidesType, float> OnQuantityChanged;
        public event Action OnCleared;

        /// <summary>
        /// Static, so one subscription hears adds on every bemar; the float is the amount actually
        /// added, not the amount requested.
        /// </summary>
        public static event Action<BemarBase, int, AddType, float> ProductAdded;

        /// <summary>
        /// Instance IDs of parts already absorbed by OnTriggerEnter, so a repeated trigger before
        /// Destroy takes effect does not add the same part twice.
        /// </summary>
        HashSet<int> AddedProductPartsInstanceIDs { get; set; } = new HashSet<int>();
        protected BemarBase bemarBase;
        [SerializeField] private List<Collider> virtualSphereHitValidColliders;

        public Type SaveType => typeof(BemarContainsComponentSave);

        /// <summary>
        /// Assigned only by the sauce overload of TryAddIngredient, before the add is checked, and
        /// reset by ClearContains. BemarBase treats non-null as sauce contents.
        /// </summary>
        public PizzaSauceStats PizzaSauceStats { get; private set; }
        public virtual int CurrentContainsIDToCreate
        {
            get
            {
                if (CurrentContainsID != int.MinValue && Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(CurrentContainsID, CurrentInsidesType, out SlicedProductData spd))
                    return spd.ProductID;
                else
                    return CurrentContainsID;
            }
        }
        public float CurrentGramsWeight { get; protected set; }
        public float CurrentContainsMaximumGramsWeight { get; protected set; }
        /// <summary>
        /// Free space clamped to 0 through the cap: with a cap of 500, 200 g stored gives 300, and
        /// 620 g stored in overflow mode gives 0.
        /// </summary>
        public float GramsWeightCanTake => Mathf.Clamp(CurrentContainsMaximumGramsWeight - CurrentGramsWeight, 0, CurrentContainsMaximumGramsWeight);
        
        public int CurrentContainsID { get; protected set; }
        public BemarInsidesType CurrentInsidesType { get; protected set; }

        /// <summary>
        /// int.MinValue is the empty marker; the gram count alone does not decide emptiness.
        /// </summary>
        public bool IsEmpty => CurrentContainsID == int.MinValue;
        public bool IsFull => CurrentGramsWeight >= CurrentContainsMaximumGramsWeight;

        public bool ProductVolumeOverflowEnabled { get; private set; }

        private void Awake()
        {
            bemarBase = GetComponentInParent<BemarBase>();
        }

        /// <summary>
        /// Resets all contents state. The cap is the global capacity unless a sliced, grated or
        /// whole type has sliced data with its own maximum. Any non-empty contents are filled to
        /// the cap when the perk is unlocked.
        /// </summary>
        public virtual void Init(int containsID = int.MinValue, float gramsWeight = 0, BemarInsidesType insidesType = BemarInsidesType.None)
        {
            CurrentContainsID = containsID;
            CurrentInsidesType = insidesType;
            CurrentGramsWeight = gramsWeight;
            CurrentContainsMaximumGramsWeight = GetCapacity();
            if (insidesType == BemarInsidesType.Sliced || insidesType == BemarInsidesType.Grated || insidesType == BemarInsidesType.Whole)
            {
                if (Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(CurrentContainsID, insidesType, out SlicedProductData spd))
                {
                    CurrentContainsMaximumGramsWeight = spd.BemarMaximumGramsWeight;                
                }
            }
            if (containsID != int.MinValue)
            {
                if (SkillSystem.TryGetPerkStatic(out InfiniteBemarPizzaPerk perk))
                {
                    if (perk.IsUnlock)
                        CurrentGramsWeight = CurrentContainsMaximumGramsWeight;
                }
            }
            // OnContainsSet receives the requested grams, while OnQuantityChanged reports
            // CurrentGramsWeight after any perk fill.
            InvokeOnContainsSet(containsID, gramsWeight, insidesType);
            InvokeOnQuantityChanged();  
        }

        protected void InvokeOnQuantityChanged()
        {
            OnQuantityChanged?.Invoke(CurrentInsidesType, CurrentGramsWeight);
        }

        protected void InvokeOnContainsSet(int containsID, float gramsWeight, BemarInsidesType insidesType)
        {
            OnContainsSet?.Invoke(bemarBase, containsID, insidesType, gramsWeight);
        }

        /// <summary>
        /// The cap is left as it was; the next Init recomputes it.
        /// </summary>
        public void ClearContains()
        {
            CurrentGramsWeight = 0;
            CurrentContainsID = int.MinValue;
            CurrentInsidesType = BemarInsidesType.None;
            PizzaSauceStats = null;
            OnCleared?.Invoke();
        }

        #region Adding product

        /// <summary>
        /// Non-sauce types need sliced data for that ID and type. An empty bemar then accepts; a
        /// filled one needs the same ID and type. With a cap of 500 and 480 g stored, adding 50
        /// fails normally (530 &gt; 500) but passes in overflow mode, which only requires the
        /// stored amount not to exceed the cap.
        /// </summary>
        public virtual bool CanAddProduct(int productID, float gramsWeight, BemarInsidesType insidesType)
        {
            if(insidesType != BemarInsidesType.Sauce)
                if (!Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(productID, insidesType, out SlicedProductData spd))
                    return false;

            if (IsEmpty)
                return true;
            if (productID != CurrentContainsID || CurrentInsidesType != insidesType)
                return false;

            if (ProductVolumeOverflowEnabled)
                return CurrentGramsWeight <= CurrentContainsMaximumGramsWeight;
            return CurrentGramsWeight + gramsWeight <= CurrentContainsMaximumGramsWeight;        
        }

        public void SetProductVolumeOverflowEnabled(bool productVolumeOverflowEnabled) => ProductVolumeOverflowEnabled = productVolumeOverflowEnabled;

        public bool TryAddIngredient(int productID, PizzaSauceStats pizzaSauceStats, float gramsWeight, BemarInsidesType insidesType, AddType addType)
        {
            PizzaSauceStats = pizzaSauceStats;
            return TryAddIngredient(productID, gramsWeight, insidesType, out float addedGramsWeight, addType);
        }

        public bool TryAddIngredient(int productID, float gramsWeight, BemarInsidesType insidesType, AddType addType) => TryAddIngredient(productID, gramsWeight, insidesType, out float addedGramsWeight, addType);

        /// <summary>
        /// An empty bemar takes the full requested amount through Init. A filled one has the amount
        /// replaced by the cap when the perk is unlocked, and ChangeGramsWeight limits it to the
        /// free space.
        /// </summary>
        public bool TryAddIngredient(int productID, float gramsWeight, BemarInsidesType insidesType, out float addedGramsWeight, AddType addType)
        {
            addedGramsWeight = 0;
            if (!CanAddProduct(productID, gramsWeight, insidesType))
                return false;          

            if (IsEmpty)
            {
                addedGramsWeight = gramsWeight;
                Init(productID, gramsWeight, insidesType);
            }
            else
            {
                if (SkillSystem.TryGetPerkStatic(out InfiniteBemarPizzaPerk perk))
                {
                    if (perk.IsUnlock) 
                        gramsWeight = CurrentContainsMaximumGramsWeight;
                }
                addedGramsWeight = ChangeGramsWeight(gramsWeight);
            }

            ProductAdded?.Invoke(bemarBase, productID, addType, addedGramsWeight);
            return true;
        }

        #endregion

        #region Taking product

        /// <summary>
        /// Returns the grams removed as a positive number. Holding 30 g and asking for 50 removes
        /// 30 and clears the bemar. With the perk unlocked it changes by 0, so nothing is removed
        /// and the grams stay at the cap.
        /// </summary>
        public float TakeOutIngredient(float gramsWeight, out int takenProductID) 
        {
            takenProductID = int.MinValue;
            if (IsEmpty)
                return 0;
            takenProductID = CurrentContainsID;
            if (SkillSystem.TryGetPerkStatic(out InfiniteBemarPizzaPerk perk))
            {
                if (perk.IsUnlock)
                    return Mathf.Abs(ChangeGramsWeight(0));
                return Mathf.Abs(ChangeGramsWeight(-gramsWeight));
            } 
            else
                return Mathf.Abs(ChangeGramsWeight(-gramsWeight));
        }

        #endregion

        #region Saving

        public BemarComponentSave SaveYourself() => new BemarContainsComponentSave().Set(this);

        /// <summary>
        /// Restores by adding again, so loaded contents must pass CanAddProduct and also fire
        /// ProductAdded with Load.
        /// </summary>
        public void LoadData(BemarComponentSave saveData)
        {
            if (saveData is BemarContainsComponentSave data)
                TryAddIngredient(data.ContainsID, data.PizzaSauceStats, data.ContainsVolume, data.ContainsType, AddType.Load);
        }
        #endregion

        /// <summary>
        /// A mixture is split into its fluid ingredients, each added separately by its grams. Any
        /// other product adds its per-unit value multiplied by the sphere quantity, always as a
        /// Whole type.
        /// </summary>
        public void OnVirtualProductSphereHit(VirtualProductSphereTrigger sphere)
        {
            foreach (var item in sphere.virtualProducts)
            {
                if (item.Key.productID == Constants.Me.fluidInfos.MixtureID)
                {
                    foreach (var fluidIngredient in item.Key.GetFluidIngredients(sphere.quantity))
                        TryAddIngredient(fluidIngredient.Key, fluidIngredient.Value, BemarInsidesType.Whole, AddType.ByHand);
                    continue;
                }  
                TryAddIngredient(item.Key.productID, item.Value * sphere.quantity, BemarInsidesType.Whole, AddType.ByHand);
            }

        }

        public bool IsSphereHitColliderValid(Collider collider) => virtualSphereHitValidColliders.Contains(collider);

        #region Private logic

        /// <summary>
        /// A removal is limited to what is stored; an add is limited to the free space unless
        /// overflow is enabled. With a cap of 500 and 450 g stored, +100 becomes +50 and leaves
        /// 500. The limited change is returned, even when the perk then pins the grams at the cap.
        /// </summary>
        protected virtual float ChangeGramsWeight(float gramsWeight)
        {
            if(gramsWeight < 0)
                gramsWeight = -Mathf.Min(CurrentGramsWeight, Mathf.Abs(gramsWeight));          
            else if (CurrentGramsWeight + gramsWeight > CurrentContainsMaximumGramsWeight && !ProductVolumeOverflowEnabled)
                gramsWeight = CurrentContainsMaximumGramsWeight - CurrentGramsWeight;

            CurrentGramsWeight += gramsWeight;
            float maximumGramsWeight = GetMaximumGramsWeight();
            CurrentGramsWeight = Mathf.Clamp(CurrentGramsWeight, 0, maximumGramsWeight);
            if (SkillSystem.TryGetPerkStatic(out InfiniteBemarPizzaPerk perk))
            {
                if (perk.IsUnlock)
                    CurrentGramsWeight = CurrentContainsMaximumGramsWeight;
            }
            // The new quantity is announced before a possible clear, so listeners see 0 and then
            // OnCleared.
            OnQuantityChanged?.Invoke(CurrentInsidesType, CurrentGramsWeight);
            if (CurrentGramsWeight <= 0)
                ClearContains();
            return gramsWeight;
        }

        /// <summary>
        /// In overflow mode the ceiling equals the current grams, so the clamp above only stops
        /// negative values.
        /// </summary>
        protected virtual float GetMaximumGramsWeight()
        {
            if (!ProductVolumeOverflowEnabled)
                return CurrentContainsMaximumGramsWeight;
            else
                return CurrentGramsWeight;
        }

        private void CheckIsEmpty()
        {
            if (CurrentGramsWeight <= 0)
                ClearContains();
        }

        /// <summary>
        /// A non-garnish part is absorbed as Whole when CanAddProduct accepts its per-unit quantity
        /// and the free space covers the part's Quantity; the part is then destroyed.
        /// </summary>
        protected virtual void OnTriggerEnter(Collider collider)
        {
            var part = MovableBackup.TryGetComponent<ProductPart>(collider.gameObject);
            if(part == null || part.gameObject == null)
                return;
            if (AddedProductPartsInstanceIDs.Contains(part.gameObject.GetInstanceID()))
                return;
            if (part.stats.type != ProductType.Garnish && CanAddProduct(part.ID, part.stats.quantity, BemarInsidesType.Whole) && (GramsWeightCanTake >= part.Quantity))
            {
                TryAddIngredient(part.ID, part.Quantity, BemarInsidesType.Whole, AddType.ByHand);
                AddedProductPartsInstanceIDs.Add(part.gameObject.GetInstanceID());
                Destroy(part.gameObject);
            }
        }

        public virtual float GetCapacity() => Game.Configurations.Pizza.Constants.PizzaBemarsConstants.BemarsVolumeCapacity;
        #endregion
    }
}
