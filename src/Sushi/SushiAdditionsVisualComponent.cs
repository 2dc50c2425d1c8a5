/*
 * Builds the visual for a sushi bemar's sauce or custom filling. It looks up the fill data for the
 * recipe id and fill type, instantiates that prefab from an asset bundle under
 * insidesRendererRoot, and keeps its IBemarInside for later volume updates. The owning
 * SushiBemarBase is stored only in that branch, and both FullWeight and GetBemarsCapacity read it.
 */
using System;
using JetBrains.Annotations;
using Pizza;
using UnityEngine;

namespace Sushi
{
    public class SushiAdditionsVisualComponent: BemarVisualComponent
    {
        [SerializeField] private BemarFillType fillType;
        private SushiBemarBase owner;
        
        /// <summary>
        /// Full weight is the contains component's current maximum, not the bemar capacity that
        /// GetBemarsCapacity returns.
        /// </summary>
        protected override float FullWeight => owner.BemarContains.CurrentContainsMaximumGramsWeight;
        
        public override void Setup(BemarBase bemarBase, int fillId, BemarInsidesType productType, float gramsWeight)
        {
            // Any other insides type falls through without creating a visual and leaves owner and
            // bemarInsideController unchanged.
            switch (productType)
            {
                case BemarInsidesType.Sauce:
                case BemarInsidesType.Custom:
                    owner = (SushiBemarBase) bemarBase;
                    
                    var bemarFillData = Game.Configurations.Sushi.BemarFillResources.GetSushiBemarFillDataByRecipeId(fillId, fillType);
                    // A missing fill entry for this recipe id and fill type stops setup with an
                    // exception that names the owning object.
                    if (bemarFillData == null)
                    {
                        throw new InvalidOperationException(
                            $"There wasn't any fill setup for fill id: {fillId} and fill type: {fillType} (GameObject: {owner.name})");
                    }
                    
                    var fillVisual = Instantiate(
                        Game.AssetBundles.LoadAsset<GameObject>(bemarFillData.AssetBundlePath,
                            bemarFillData.AssetBundleBemarInsideName),
                        insidesRendererRoot.position, insidesRendererRoot.rotation, insidesRendererRoot);

                    bemarInsideController = fillVisual.GetComponent<IBemarInside>();
                    break;
            }
        }

        protected override float GetBemarsCapacity() => owner.CapacityGrams;
    }
}
