/*
 * Builds the visual inside a sushi bemar. For sauce, it instantiates the configured fill prefab
 * under insidesRendererRoot, sets the discrete visual from the normalized weight, and tints it
 * with the sauce's fluid color. Any other type only records the owner. FullWeight and
 * GetBemarInsidePrefab both read the current sliced product data, which ClearVisuals resets to
 * null.
 */
using Pizza;
using Sushi.Configuration;
using UnityEngine;

namespace Sushi
{
    public class SushiBemarVisualComponent: BemarVisualComponent
    {
        [SerializeField] private BemarFillType fillType;
        
        private SushiSlicedProductData currentSushiSlicedProductData;
        
        private SushiBemarBase owner;

        protected override float FullWeight => currentSushiSlicedProductData.GramsWeight;

        public override void Setup(BemarBase bemarBase, int fillId, BemarInsidesType productType, float gramsWeight)
        {
            // The owner is stored before the type check, so GetBemarsCapacity works for every
            // insides type, not only sauce.
            owner = (SushiBemarBase) bemarBase;
            
            if (productType != BemarInsidesType.Sauce)
            {
                return;
            }

            var bemarFillData = Game.Configurations.Sushi.BemarFillResources.GetSushiBemarFillDataByRecipeId(fillId, fillType);
            if (bemarFillData != null)
            {
                var sauceObject = Instantiate(
                    Game.AssetBundles.LoadAsset<GameObject>(bemarFillData.AssetBundlePath,
                        bemarFillData.AssetBundleBemarInsideName),
                    insidesRendererRoot.position, insidesRendererRoot.rotation, insidesRendererRoot);

                var normalizedBemarVolume = GetNormalizedBemarVolume(gramsWeight);
                
                bemarInsideController = sauceObject.GetComponent<IBemarInside>();
                // A prefab without an IBemarInside gets no volume visual, and the controller stays
                // null.
                bemarInsideController?.SetActiveVisual(normalizedBemarVolume);

                if (sauceObject.GetComponent<IColoredBemarInside>() is {} coloredInside)
                {
                    // The color falls back to white when any link from the bemar to the sauce's
                    // fluid color data is null.
                    coloredInside.SetColor(bemarBase?.BemarContains?.PizzaSauceStats?.FluidColorData?.EvaluateColor() ?? Color.white);
                }

                return;
            }

            // Reaching this point means no fill entry exists for this recipe id and fill type,
            // which is raised as an error naming the owner.
            throw new System.InvalidOperationException(
                $"There wasn't any fill setup for fill id: {fillId} and fill type: {fillType} (GameObject: {owner.name})");
        }

        protected override float GetBemarsCapacity() => owner.CapacityGrams;

        public override void ClearVisuals()
        {
            // The product data is dropped before the base clear, along with the visuals built from
            // it.
            currentSushiSlicedProductData = null;
            base.ClearVisuals();
        }

        protected override GameObject GetBemarInsidePrefab()
        {
            // The prefab comes from the products bundle, named by the current sliced product's
            // spawner asset name.
            return Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PRODUCTS, currentSushiSlicedProductData.SpawnerAssetBundleName);
        }
    }
}
