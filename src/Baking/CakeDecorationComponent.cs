/*
 * Tracks the decorations of one cake and answers questions about their price, social-reaction
 * points and hashtags. Initialize binds the coverings to the cake and subscribes to covering,
 * topping and decoration-collection changes, forwarding each one to the cake events of the
 * BakingService. Deinitialize drops the same subscriptions, so the two calls must pair. Every
 * covering query walks the Coverings iterator, which skips an unassigned top or side. Saving
 * clones the covering data and copies the topping list, and loading reapplies them through the
 * nested save class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Baking.Cream;
using Newtonsoft.Json;
using UnityEngine;

namespace Baking
{
    /// <summary>
    /// Everything put on a cake after baking: the top and side coverings, the topping, whipped
    /// creams and the attached decoration items. It prices them, counts their interaction points,
    /// gathers their hashtags, reports their changes to the cake events and saves the coverings and
    /// toppings.
    /// </summary>
    public class CakeDecorationComponent : CakeComponent
    {
        [SerializeField]
        private CakeCovering topCovering;

        [SerializeField]
        private CakeCovering sideCovering;

        [SerializeField]
        private CakeTopping topping;

        [SerializeField]
        private Transform decorationItemsHolder;

        public CakeCovering TopCovering => topCovering;
        public CakeCovering SideCovering => sideCovering;
        public CakeTopping Topping => topping;
        /// <summary>
        /// Without an assigned holder, items go under the cake's own transform.
        /// </summary>
        public Transform DecorationItemsHolder => decorationItemsHolder != null ? decorationItemsHolder : transform;
        public DecorationItemsHolderComponent Decorations { get; } = new DecorationItemsHolderComponent();
        public CakeWhippedCreams CakeWhippedCreams { get; } = new CakeWhippedCreams();

        /// <summary>
        /// Also false when neither covering is assigned.
        /// </summary>
        public bool HasAnyFrosting => Coverings.Any(covering => covering.CoveringApplied);
        public bool HasAnyTopping => topping != null && topping.ToppingTypes.Count > 0;
        public bool HasWhippedCream => CakeWhippedCreams.CombinedCreamComponentsCollection.Count > 0;
        public bool HasAdditionalObjects => Decorations.AttachedItemsCollection.Count > 0;

        /// <summary>
        /// Yields the top covering before the side one, so hashtag sums and name lists follow that
        /// order; an unassigned slot is left out rather than yielded as null.
        /// </summary>
        private IEnumerable<CakeCovering> Coverings
        {
            get
            {
                if (topCovering != null)
                {
                    yield return topCovering;
                }

                if (sideCovering != null)
                {
                    yield return sideCovering;
                }
            }
        }

        public override void Initialize(Cake cake)
        {
            base.Initialize(cake);

            foreach (CakeCovering covering in Coverings)
            {
                covering.SetOwnerCake(cake);
                // Unsubscribing first stops a second Initialize from adding the same handler
                // twice, which would raise each change twice.
                covering.CoveringChanged -= NotifyCoveringChanged;
                covering.CoveringChanged += NotifyCoveringChanged;
            }

            if (topping != null)
            {
                topping.ToppingChanged -= NotifyToppingChanged;
                topping.ToppingChanged += NotifyToppingChanged;
            }

            Decorations.OnDecorationsCollectionChanged -= NotifyItemDecorationChanged;
            Decorations.OnDecorationsCollectionChanged += NotifyItemDecorationChanged;
        }

        public override void Deinitialize()
        {
            base.Deinitialize();

            foreach (CakeCovering covering in Coverings)
            {
                covering.CoveringChanged -= NotifyCoveringChanged;
            }

            if (topping != null)
            {
                topping.ToppingChanged -= NotifyToppingChanged;
            }

            Decorations.OnDecorationsCollectionChanged -= NotifyItemDecorationChanged;
        }

        /// <summary>
        /// Toppings, applied coverings (one product price each) and product decorations (one unit
        /// each).
        /// </summary>
        public float GetCost()
        {
            // Example: a topping costing 3, two coverings whose definitions are priced at 2 each,
            // and one product decoration with a partial price of 1.5 give 3 + 4 + 1.5 = 8.5.
            float cost = topping != null ? topping.GetCost() : 0f;

            foreach (CakeCovering covering in Coverings)
            {
                // A covering with no definition instance, or no original definition, adds nothing.
                CakeCoveringDefinition definition = covering.CakeCoveringDefinitionInstance?.OriginalDefinition;

                if (definition != null)
                {
                    cost += Game.Configurations.Common.Prices.GetPrice(definition.ID, AssetBundleType.PRODUCTS);
                }
            }

            foreach (IProductDecorationItem productDecorationItem in Decorations.FindDecorationItems<IProductDecorationItem>())
            {
                cost += BakingProductStats.GetProductPartialPrice(productDecorationItem.ID, 1f);
            }

            return cost;
        }

        public float CalculateInteractionPoints()
        {
            BakingSocialReactionsConfiguration reactions = Game.Configurations.Baking.SocialReactions;
            float points = topping != null ? topping.CalculateInteractionPoints() : 0f;

            // Example: with both coverings applied, 2 whipped creams, one product item and one
            // figurine, the points are the topping's points + 2×ReactionsPerFrostingSide +
            // 2×ReactionsPerInstanceOfWhippedCream + ReactionsPerFruitFragment +
            // ReactionsPerDecoration.
            points += Coverings.Count(covering => covering.CoveringApplied) * reactions.ReactionsPerFrostingSide;
            points += CakeWhippedCreams.CombinedCreamComponentsCollection.Count * reactions.ReactionsPerInstanceOfWhippedCream;

            foreach (IDecorationItem decorationItem in Decorations.AttachedItemsCollection)
            {
                // Items that implement IProductDecorationItem earn the fruit-fragment rate; every
                // other attached item earns the decoration rate.
                points += decorationItem is IProductDecorationItem ? reactions.ReactionsPerFruitFragment : reactions.ReactionsPerDecoration;
            }

            return points;
        }

        /// <summary>Configuration ids of the applied coverings.</summary>
        public List<string> GetCoveringsNames()
        {
            // CakeCoveringDefinitionInstance is read without a null check, so every applied
            // covering is expected to have one.
            return Coverings.Where(covering => covering.CoveringApplied)
                .Select(covering => covering.CakeCoveringDefinitionInstance.ConfigurationID)
                .ToList();
        }

        /// <summary>
        /// Hashtags of the coverings, the topping and the attached decorations, summed by name.
        /// The cake's own product hashtags come first when its id has any.
        /// </summary>
        public Dictionary<string, float> DecorationHashtags(int cakeID)
        {
            // Every source adds into this one dictionary through AddHashtag, so a name from
            // several sources ends up with the sum: "sweet" at 0.5 on the cake and 0.3 on the
            // topping becomes 0.8.
            Dictionary<string, float> hashtags = new Dictionary<string, float>();

            foreach (BakingHashtag hashtag in Game.Configurations.Baking.Products.FindProductHashtags(cakeID))
            {
                AddHashtag(hashtags, hashtag.Hashtag, hashtag.HashtagIntensity);
            }

            foreach (CakeCovering covering in Coverings.Where(covering => covering.CoveringApplied))
            {
                AddHashtags(hashtags, covering.CakeCoveringDefinitionInstance.GetHashtags());
            }

            if (topping != null)
            {
                AddHashtags(hashtags, topping.GetHashtags());
            }

            AddHashtags(hashtags, Decorations.GetHashtags(false));

            return hashtags;
        }

        protected override CakeComponentSave CreateSaveInstance()
        {
            return new CakeDecorationComponentSave(this);
        }

        private void ApplySave(CakeDecorationComponentSave save)
        {
            // Each part is restored only when both the slot and its saved data exist; a part
            // without either keeps its current state.
            if (topCovering != null && save.topCovering != null)
            {
                topCovering.SetCakeCovering(save.topCovering);
            }

            if (sideCovering != null && save.sideCovering != null)
            {
                sideCovering.SetCakeCovering(save.sideCovering);
            }

            // The coverings above are still restored when the toppings can't be.
            if (topping == null || save.toppings == null)
            {
                return;
            }

            // Saved toppings are added to whatever the topping already holds; nothing is cleared
            // first.
            foreach (ToppingBase toppingElement in save.toppings)
            {
                if (toppingElement.physical)
                {
                    // Physical toppings are stored relative to TransformToConversion, so their
                    // position and rotation are turned back into world space using that
                    // transform's current placement; a cake that has moved gets its toppings where
                    // it now stands.
                    Transform conversion = topping.TransformToConversion;
                    topping.AddPhysicalTopping(toppingElement.ID, toppingElement.WeightVolume, conversion.TransformPoint(toppingElement.physicalLocalPosition), conversion.rotation * Quaternion.Euler(toppingElement.physicalLocalRotation), toppingElement.physicalScale);
                }
                else
                {
                    topping.AddVirtualTopping(toppingElement.ID, toppingElement.WeightVolume);
                }
            }
        }

        private void NotifyCoveringChanged()
        {
            // Without a BakingService, nothing is raised; the same holds for the two handlers
            // below.
            Game.Services.GetService<BakingService>()?.CakeEvents.NotifyCakeCoveringChanged(OwnerCake);
        }

        private void NotifyToppingChanged()
        {
            Game.Services.GetService<BakingService>()?.CakeEvents.NotifyCakeToppingChanged(OwnerCake);
        }

        private void NotifyItemDecorationChanged()
        {
            Game.Services.GetService<BakingService>()?.CakeEvents.NotifyCakeItemDecorationChanged(OwnerCake);
        }

        private static void AddHashtags(Dictionary<string, float> target, Dictionary<string, float> source)
        {
            // A null source adds nothing.
            if (source == null)
            {
                return;
            }

            foreach (KeyValuePair<string, float> pair in source)
            {
                AddHashtag(target, pair.Key, pair.Value);
            }
        }

        private static void AddHashtag(Dictionary<string, float> target, string hashtag, float value)
        {
            // A missing name reads as 0, so the first value for a name is stored as it is.
            target.TryGetValue(hashtag, out float current);
            target[hashtag] = current + value;
        }

        /// <summary>
        /// Written with Json.NET: the fields marked JsonProperty are the stored data, and the empty
        /// constructor lets the serializer create the object.
        /// </summary>
        [Serializable]
        private class CakeDecorationComponentSave : CakeComponentSave
        {
            [JsonProperty]
            public CakeCoveringDefinitionInstance topCovering;

            [JsonProperty]
            public CakeCoveringDefinitionInstance sideCovering;

            [JsonProperty]
            public List<ToppingBase> toppings;

            public CakeDecorationComponentSave()
            {
            }

            public CakeDecorationComponentSave(CakeDecorationComponent component)
            {
                // Data-only clones are stored, so the save holds no live covering instance; a
                // missing slot or instance saves null, which ApplySave skips.
                topCovering = component.TopCovering?.CakeCoveringDefinitionInstance?.CreateDataOnlyClone();
                sideCovering = component.SideCovering?.CakeCoveringDefinitionInstance?.CreateDataOnlyClone();
                // A new list is built, so toppings added later don't change the save, though the
                // ToppingBase objects themselves are shared.
                toppings = component.Topping != null ? new List<ToppingBase>(component.Topping.ToppingsAll) : new List<ToppingBase>();
            }

            public override void ApplySaveData(Cake cake)
            {
                // A cake without this component ignores the save.
                cake.GetCakeComponent<CakeDecorationComponent>()?.ApplySave(this);
            }
        }
    }
}
