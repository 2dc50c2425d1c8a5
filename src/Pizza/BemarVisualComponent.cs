/*
 * Builds and updates what a bemar visibly holds. Setup chooses a path by product type. Sauces load
 * a per-recipe prefab from an asset bundle and scale its fill against the configured bemar volume
 * capacity. Any other type except None looks up sliced product data and scales against that
 * product's gram weight. The spawned object's IBemarInside is kept so UpdateVisualQuantity can
 * resize the fill later. ClearVisuals empties the fill, drops both references and destroys
 * everything under the renderer root. Saving returns a BemarVisualComponentSave, and LoadData does
 * nothing here.
 */
using Pizza.Saves;
using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using Random = System.Random;

namespace Pizza
{
    public class BemarVisualComponent : MonoBehaviour, IBemarComponent
    {
        [SerializeField]
        protected Transform insidesRendererRoot;
        
        /// <summary>
        /// Assigned only on the non-sauce path of Setup; the base FullWeight reads it, so non-sauce
        /// fractions need it set.
        /// </summary>
        private SlicedProductData currentSlicedProductData;
        protected IBemarInside bemarInsideController;
        
        /// <summary>
        /// Denominator for non-sauce fractions: 300 g in a bemar with a 600 g product weight gives
        /// a fill of 0.5.
        /// </summary>
        protected virtual float FullWeight => currentSlicedProductData.GramsWeight;
        public Type SaveType => typeof(BemarVisualComponentSave);

        public virtual void Setup(BemarBase bemarBase, int fillId, BemarInsidesType productType, float gramsWeight)
        {
            if (productType == BemarInsidesType.Sauce)
            {
                var sauceData = Game.Configurations.Pizza.Sauce.GetPizzaSauceResourcesDataByRecipeID(fillId);
                // When the data or the asset is missing, Setup returns without spawning anything
                // and leaves bemarInsideController as it was.
                if (sauceData == null)
                    return;
                
                var sauceVisualObject = Game.AssetBundles.LoadAsset<GameObject>(sauceData.AssetBundleBemarInsidePath, sauceData.AssetBundleBemarInsideName);
                if (sauceVisualObject == null)
                    return;
                
                // Parented under insidesRendererRoot so that DestroySlicedMeshRenderers removes it
                // on clear.
                var visual = Instantiate(sauceVisualObject, insidesRendererRoot.position, insidesRendererRoot.rotation, insidesRendererRoot);
                var normalizedWeight = GetNormalizedBemarVolume(gramsWeight);

                bemarInsideController = visual.GetComponent<IBemarInside>();
                bemarInsideController?.SetActiveVisual(normalizedWeight);

                // The tint comes from the bemar's sauce fluid color; a null anywhere along that
                // chain falls back to white.
                if (visual.GetComponent<IColoredBemarInside>() is {} coloredBemarInside)
                    coloredBemarInside.SetColor(bemarBase?.BemarContains?.PizzaSauceStats?.FluidColorData?.EvaluateColor() ?? Color.white);
            }
            else if (productType != BemarInsidesType.None)
            {
                // If the lookup fails, nothing is spawned and no controller is set.
                if (Game.Configurations.Pizza.SlicedProducts.TryFindSlicedProductData(fillId, productType, out currentSlicedProductData))
                {
                    FillBemarInsides(gramsWeight);
                }
            }
        }

        protected virtual void FillBemarInsides(float gramsWeight)
        {
            var prefab = GetBemarInsidePrefab();

            if (prefab != null)
            {
                GameObject bemarInside = Instantiate(prefab, insidesRendererRoot.position, insidesRendererRoot.rotation, insidesRendererRoot);
                bemarInsideController = bemarInside != null ? bemarInside.GetComponent<IBemarInside>() : null;
                // Same fraction formula that UpdateVisualQuantity uses for non-sauce types, so the
                // initial and later fills match.
                bemarInsideController?.SetActiveVisual(gramsWeight / FullWeight);
            }
        }

        protected virtual GameObject GetBemarInsidePrefab()
        {
            return Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PRODUCTS, currentSlicedProductData.SpawnerAssetBundleName);
        }

        /// <summary>
        /// The type picks the denominator exactly as Setup does: bemar capacity for sauce,
        /// FullWeight for everything else. With no controller, nothing happens.
        /// </summary>
        public void UpdateVisualQuantity(BemarInsidesType bemarInsideType, float gramsWeight)
        {
            if (bemarInsideType == BemarInsidesType.Sauce)
            {
                var normalizedWeight = GetNormalizedBemarVolume(gramsWeight);
                bemarInsideController?.SetActiveVisual(normalizedWeight);
            }
            else
            {
                bemarInsideController?.SetActiveVisual(gramsWeight / FullWeight);
            }
        }
        
        /// <summary>
        /// With a capacity of 1000 and 250 g this gives 0.25; more grams than capacity give a value
        /// above 1, which the sauce controller clamps.
        /// </summary>
        protected float GetNormalizedBemarVolume(float gramsWeight) => gramsWeight / GetBemarsCapacity();

        protected virtual float GetBemarsCapacity()
        {
            return Game.Configurations.Pizza.Constants.PizzaBemarsConstants.BemarsVolumeCapacity;
        }

        /// <summary>
        /// The fill is emptied while the controller is still referenced, then both references are
        /// dropped and every child of the root is destroyed.
        /// </summary>
        public virtual void ClearVisuals()
        {
            bemarInsideController?.SetActiveVisual(0f);
            currentSlicedProductData = null;
            bemarInsideController = null;

            DestroySlicedMeshRenderers();
        }

        void DestroySlicedMeshRenderers()
        {
            // Unity's Destroy takes effect at the end of the frame, so removing children while
            // iterating the transform does not disturb the loop.
            foreach (Transform child in insidesRendererRoot)
                Destroy(child.gameObject);
        }

        public BemarComponentSave SaveYourself()
        {
            return new BemarVisualComponentSave().Set(this);
        }

        public void LoadData(BemarComponentSave savedData)
        {
        }
    }
}
