/*
 * Lets a recipe step decorate earlier items with garnishes. The setters narrow the offered
 * products and earlier prep work to garnish types. ProductCount and PrepWorkCount hold how many
 * copies of each distinct input (distinct by HashedID) go into the result. ProductCount grows and
 * shrinks through the product hooks, and CheckForInconsistencies refills PrepWorkCount with ones
 * whenever its length stops matching the distinct prep work. CountResult, GetInstructions and
 * GetWorkTime read the counts by each item's position in the de-duplicated lists, so the counts
 * must stay in step with the inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using Assets.Scripts.UI.Editor;

namespace RecipesComponentData
{
    public class GarnishAction : Action
    {
        public override List<int> AvailableProducts
        {
            get => base.AvailableProducts;
            // Only ids whose product group type is Garnish are kept, so the editor never offers
            // other products here.
            set => base.AvailableProducts = value.Where(x => AdditionalEditorData.GetProductGroup(x).type
                .Is(ProductType.Garnish)).ToList();
        }

        /// <summary>
        /// Copies per distinct input product, matched by position after de-duplicating
        /// InputProducts by HashedID.
        /// </summary>
        public List<int> ProductCount;
        /// <summary>
        /// Copies per distinct prep-work item, matched by position after de-duplicating
        /// InputPrepWork by HashedID.
        /// </summary>
        public List<int> PrepWorkCount;

        public override List<ProductPartStats> PreviousPrepWork
        {
            get => base.PreviousPrepWork;
            set => base.PreviousPrepWork = value.Where(x => x.type.Is(ProductType.Garnish)).ToList();
        }

        /// <summary>
        /// Builds the result from scratch: each distinct input product is cloned ProductCount[i]
        /// times, then each distinct prep-work item PrepWorkCount[i] times. For example, counts [2,
        /// 1] give three products in the result.
        /// </summary>
        public override void CountResult()
        {
            ResultProducts = new List<ProductPartStats>();
            var productsWhichWillBoDecorated =
                InputProducts.DistinctBy(d =>
                        d.HashedID)
                    .ToList();
            for (var i = 0; i < productsWhichWillBoDecorated.Count; i++)
            {
                for (var j = 0; j < ProductCount[i]; j++)
                {
                    ResultProducts.Add(productsWhichWillBoDecorated[i].Clone());
                }
            }

            var prepworkWhichWillBoDecorated =
                InputPrepWork.DistinctBy(d => d.HashedID).ToList();
            for (var i = 0; i < prepworkWhichWillBoDecorated.Count; i++)
            {
                for (var j = 0; j < PrepWorkCount[i]; j++)
                {
                    ResultProducts.Add(prepworkWhichWillBoDecorated[i].Clone());
                }
            }
        }

        protected override void OnProductAdded()
        {
            base.OnProductAdded();
            // Each newly added product starts with one copy, which keeps ProductCount the same
            // length as the product list.
            ProductCount.Add(1);
        }

        protected override void OnProductRemoved(int index)
        {
            base.OnProductRemoved(index);
            // Drops the count at the same index so later counts stay paired with their products.
            ProductCount.RemoveAt(index);
        }

        public override List<InstructionPart> GetInstructions()
        {
            var ret = new List<InstructionPart>();
            var handledProducts =
                InputProducts.DistinctBy(d =>
                        d.HashedID)
                    .ToList();
            for (var i = 0; i < handledProducts.Count; i++)
            {
                // The grams shown are the unit quantity times the copy count, so a 10g garnish
                // with count 3 reads " [30g]". The last entry ends with a period, the others with
                // a comma.
                var garnishesPart = new InstructionPart
                {
                    LocId = "desc_garnish_01_with",
                    XValues = new[] {"product_" + handledProducts[i].productID},
                    XValuesColors = new[] {TextColor.Orange},
                    Suffixes = new[] {" [" + (handledProducts[i].quantity * ProductCount[i]) + "g]", i == handledProducts.Count - 1 ? "." : ","},
                    SuffixesColors = new[] {TextColor.Orange, TextColor.Normal},
                    AddNewLine = true
                };
                ret.Add(garnishesPart);
            }

            var handledPrepwork =
                InputPrepWork.DistinctBy(d =>
                        d.HashedID)
                    .ToList();
            for (var i = 0; i < handledPrepwork.Count; i++)
            {
                var garnishesPart = new InstructionPart
                {
                    LocId = "desc_garnish_01_with",
                    XValues = new[] {"product_" + handledPrepwork[i].productID},
                    XValuesColors = new[] {TextColor.Green},
                    Suffixes = new[] {i == PrepWorkCount.Count - 1 ? "." : ","},
                    SuffixesColors = new TextColor[1],
                    AddNewLine = true
                };
                ret.Add(garnishesPart);
            }

            return ret;
        }

        public override float GetWorkTime(out float freeTime)
        {
            freeTime = 0;
            var time = 8f;
            // Eight seconds base plus half a second per garnish copy. Counts [2, 1] give 8 + 1.5 =
            // 9.5.
            time += (ProductCount.Sum() * 0.5f);
            return time;
        }

        protected override void CheckForInconsistencies()
        {
            base.CheckForInconsistencies();
            if (ProductCount == null)
            {
                ProductCount = new List<int>();
            }

            if (PrepWorkCount == null)
            {
                PrepWorkCount = new List<int>();
            }

            // On a length mismatch, every prep-work count is reset to 1, one per distinct
            // HashedID. Any counts entered earlier are lost.
            if (InputPrepWork.DistinctBy(d => d.HashedID).Count() != PrepWorkCount.Count)
            {
                PrepWorkCount.Clear();
                InputPrepWork.DistinctBy(d => d.HashedID).ToList().ForEach(d => PrepWorkCount.Add(1));
            }
        }
    }
}
