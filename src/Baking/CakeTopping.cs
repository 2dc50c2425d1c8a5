/*
 * Collects toppings on a cake in two lists. Toppings keeps one merged entry per topping id with
 * summed weight, and ToppingsAll records every addition separately with its transform. Physical
 * toppings are also rendered as mesh instances unless their bounding sphere overlaps an existing
 * instance. Virtual toppings are only recorded. The merged per-id quantities drive the interaction
 * points, cost and hashtags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking
{
    public class CakeTopping : MonoBehaviour, IToppingHolder, IBakingHashtagOwner
    {
        [SerializeField]
        private int maximumNumberOfInstancesForSingleTopping = 128;

        [SerializeField]
        private PaintData toppingPaintData;

        [SerializeField]
        private ToppingMeshInstanceRenderer toppingMeshInstanceRenderer;

        public event System.Action ToppingChanged;

        public IReadOnlyList<ToppingBase> ToppingTypes => Toppings;

        private int MaximumNumberOfInstancesForSingleTopping => maximumNumberOfInstancesForSingleTopping;
        private PaintData ToppingPaintData => toppingPaintData;

        private ToppingMeshInstanceRenderer ToppingMeshInstanceRenderer => toppingMeshInstanceRenderer;
        /// <summary>
        /// Holds one merged entry per id; ToppingTypes exposes it read-only.
        /// </summary>
        private List<ToppingBase> Toppings { get; set; } = new List<ToppingBase>();

        public List<ToppingBase> ToppingsAll { get; private set; } = new List<ToppingBase>();

        public Transform TransformToConversion => toppingMeshInstanceRenderer.transform;
        public Transform ScalingTransform => transform;

        public void RemoveToppings()
        {
            ToppingPaintData.Clear();
            Toppings.Clear();
            ToppingMeshInstanceRenderer.Clear();
            ToppingChanged?.Invoke();
        }

        public void AddVirtualTopping(int toppingID, float weightVolume)
        {
            AddTopping(toppingID, weightVolume, physical: false);
            ToppingChanged?.Invoke();
        }

        public void AddPhysicalTopping(int toppingID, float weightVolume, Vector3 position, Quaternion rotation, Vector3 scale)
        {
            LooseProductDecorationData looseProductToppingData = Game.Configurations.Baking.LooseProducts.FindLooseProductDecorationData(toppingID);
            // Takes the bounding-sphere radius of the scaled mesh box, scaled by the collision
            // factor. Example: extents (1,1,1), scale 2 and factor 0.5 give about 3.46 × 0.5 ≈
            // 1.73.
            float toppingMeshRadius = Vector3.Scale(looseProductToppingData.ToppingMesh.bounds.extents, scale).magnitude * looseProductToppingData.MeshCollisionCheckRadiusScale;

            // Position and rotation are stored relative to the renderer's transform; scale is
            // stored as given.
            AddTopping(toppingID, weightVolume, physical: true, localPosition: TransformToConversion.InverseTransformPoint(position), localRotation: (Quaternion.Inverse(TransformToConversion.rotation) * rotation).eulerAngles, localScale: scale);

            // The topping is already recorded at this point, so an overlapping topping still
            // counts by weight but gets no mesh and raises no ToppingChanged.
            bool isMeshToppingIntersectingWithCakeTopping = ToppingMeshInstanceRenderer.IsSphereIntersectingWithAnyInstance(position, toppingMeshRadius, out _);
            if (isMeshToppingIntersectingWithCakeTopping)
            {
                return;
            }

            ToppingMeshInstanceRenderer.AddRenderInstance(position, rotation, scale, looseProductToppingData.ToppingMesh, looseProductToppingData.ToppingMaterial, toppingMeshRadius, () => new ToppingMeshInstanceRenderData(toppingID));

            ToppingChanged?.Invoke();
        }

        /// <summary>
        /// Divides the weight by the decoration's intensity multiplier before converting it to a
        /// quantity percentage; an id with no decoration data counts as 0.
        /// </summary>
        public static float GetToppingQuantity(ToppingBase toppingElement)
        {
            LooseProductDecorationData looseProductDecorationData = Game.Configurations.Baking.LooseProducts.FindLooseProductDecorationData(toppingElement.ID);
            if(looseProductDecorationData == null)
            {
                return 0;
            }
            return BakingProductStats.GetProductQuantityPercentageFromWeightVolume(toppingElement.ID, toppingElement.WeightVolume / looseProductDecorationData.IntensityMultiplier);
        }

        /// <summary>
        /// Ids with no dispenser data, and loose product types other than Topping and Dusting, add
        /// no points.
        /// </summary>
        public float CalculateInteractionPoints()
        {
            float points = 0;
            foreach (ToppingBase toppingElement in ToppingTypes)
            {
                LooseProductDispenserData looseProductDispenserData = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(toppingElement.ID);
                if(looseProductDispenserData == null)
                {
                    continue;
                }

                if (looseProductDispenserData.LooseProductType == LooseProductType.Topping)
                {
                    points += GetToppingQuantity(toppingElement) * Game.Configurations.Baking.SocialReactions.ReactionPerToppingInstance;
                }
                else if (looseProductDispenserData.LooseProductType == LooseProductType.Dusting)
                {
                    points += GetToppingQuantity(toppingElement) * Game.Configurations.Baking.SocialReactions.ReactionPerDustingGram;
                }
            }
            return points;
        }

        /// <summary>
        /// Builds a new map on each call, summing hashtag intensity times weight for each tag
        /// across all merged toppings.
        /// </summary>
        public Dictionary<string, float> GetHashtags()
        {
            Dictionary<string, float> hashtags = new Dictionary<string, float>();
            foreach (ToppingBase toppingElement in Toppings)
            {
                IReadOnlyList<BakingHashtag> toppingHashtags = Game.Configurations.Baking.Products.FindProductHashtags(toppingElement.ID);
                foreach (BakingHashtag toppingHashtag in toppingHashtags)
                {
                    if (!hashtags.ContainsKey(toppingHashtag.Hashtag))
                    {
                        hashtags.Add(toppingHashtag.Hashtag, 0);
                    }
                    hashtags[toppingHashtag.Hashtag] += toppingHashtag.HashtagIntensity * toppingElement.WeightVolume;
                }
            }
            return hashtags;
        }

        /// <summary>
        /// A merged entry keeps the physical flag and transform of the first addition for its id;
        /// later additions only raise its weight. ToppingsAll always gets its own new entry.
        /// </summary>
        private void AddTopping(int id, float weightVolume, bool physical, Vector3 localPosition = default, Vector3 localRotation = default, Vector3 localScale = default)
        {
            ToppingBase toppingWithSameID = Toppings.FirstOrDefault((topping) => topping.ID == id);
            if (toppingWithSameID != null)
            {
                toppingWithSameID.AddWeightVolume(weightVolume);
            }
            else
            {
                Toppings.Add(new ToppingBase(id, weightVolume, physical, localPosition, localRotation, localScale));
            }
            ToppingsAll.Add(new ToppingBase(id, weightVolume, physical, localPosition, localRotation, localScale));
        }

        /// <summary>
        /// Prices each merged id by its quantity from GetToppingQuantity, so ids without decoration
        /// data cost 0.
        /// </summary>
        public float GetCost()
        {
            float cost = 0;

            foreach(ToppingBase toppingElement in ToppingTypes)
            {
                cost += BakingProductStats.GetProductPartialPrice(toppingElement.ID, CakeTopping.GetToppingQuantity(toppingElement));
            }

            return cost;
        }
    }
}
