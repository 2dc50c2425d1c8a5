/*
 * Seasons the step's inputs with spices. Spices and SpiceQuantity are parallel lists kept aligned
 * through the add and remove helpers. CountResult clones every input and prep-work item, then adds
 * each spice's share, as a percentage, to every result's takenFlavours entry for that spice.
 * GetInstructions, GetWorkLoad and GetWorkTime read the same parallel lists by index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.UI.Editor;

namespace RecipesComponentData
{
    public class SeasonAction : Action
    {
        public List<ProductPartStats> Spices = new List<ProductPartStats>();
        /// <summary>
        /// Grams per spice, paired by index with Spices.
        /// </summary>
        public List<int> SpiceQuantity = new List<int>();


        public override List<int> AvailableProducts
        {
            get => availableProducts;
            set => availableProducts = value.Where(x => AdditionalEditorData.GetProductGroup(x).type
                .Is(ProductType.Spice)).ToList();
        }

        private void AddSpice(ProductPartStats product)
        {
            Spices.Add(product);
            OnSpiceAdded();
        }

        private void RemoveSpice(ProductPartStats product)
        {
            // The index is read before removal so the matching quantity can be removed at the same
            // position.
            var index = Spices.IndexOf(product);
            if (Spices.Remove(product))
                OnSpiceRemoved(index);
        }

        private void RemoveSpice(int index)
        {
            if (index < 0 || index >= Spices.Count)
            {
                Debug.LogError("Index out of range when trying to remove product from list.");
                return;
            }
            Spices.RemoveAt(index);
            OnSpiceRemoved(index);
        }

        protected void OnSpiceAdded()
        {
            // A quantity of 1 is added only while the quantity list is shorter, so an existing
            // entry is not duplicated.
            if (SpiceQuantity.Count < Spices.Count)
            {
                SpiceQuantity.Add(1);
            }
        }

        protected void OnSpiceRemoved(int index)
        {
            SpiceQuantity.RemoveAt(index);
        }

        public override void CountResult()
        {
            ResultProducts = new List<ProductPartStats>();
            var productsWithoutSpiceCount =
                InputProducts.Union(InputPrepWork);
            foreach (var product in productsWithoutSpiceCount)
            {
                ResultProducts.Add(product.Clone());
            }

            // The spice amount is spread over the number of result items. With 3 results and a
            // spice quantity of 6, each result gains 6 × 100 / 3 = 200 for that spice.
            var quantity = ResultProducts.Count;
            for (var i = 0; i < Spices.Count; i++)
            {
                var quantityInPercent = SpiceQuantity[i] * 100f / quantity;
                for (var j = 0; j < ResultProducts.Count; j++)
                {
                    // A flavour entry is created at zero the first time a spice is seen, so the
                    // addition that follows always finds the key.
                    if (!ResultProducts[j].takenFlavours.ContainsKey(Spices[i].productID))
                    {
                        ResultProducts[j].takenFlavours.Add(Spices[i].productID, 0f);
                    }
                    ResultProducts[j].takenFlavours[Spices[i].productID] += quantityInPercent;
                }
            }
        }

        public override List<InstructionPart> GetInstructions()
        {
            var instructions = new List<InstructionPart>();
            var seasonPart = new InstructionPart
            {
                LocId = "desc_season_03_with",
                Suffixes = new[] {Spices.Count > 1 ? ":" : ""},
                SuffixesColors = new TextColor[1],
                AddNewLine = Spices.Count > 1
            };
            instructions.Add(seasonPart);
            for(int i = 0; i < Spices.Count; i++)
            {
                seasonPart = new InstructionPart
                {
                    LocId = "product_" + Spices[i].productID, 
                    ColorType = TextColor.Orange,
                    Prefix = " ",
                    Suffixes = new[] {" [" + SpiceQuantity[i] + "g]", i == Spices.Count -1 ? "." : ","},
                    SuffixesColors = new[] {TextColor.Orange, TextColor.Normal},
                    AddNewLine = true
                };
                instructions.Add(seasonPart);
            }
            return instructions;
        }

        public override float GetWorkLoad()
        {
            // A flat 30 workload per spice, regardless of quantity.
            return 30 * Spices.Count;
        }

        public override float GetWorkTime(out float freeTime)
        {
            freeTime = 0;
            var time = 0f;
            // Each spice costs 3 seconds plus 0.8 s per gram, on top of an 8 second base. Spices
            // of 5g and 2g give 7 + 4.6 + 8 = 19.6.
            for(int i = 0; i < Spices.Count; i++)
            {
                time += 3;
                time += (0.8f * SpiceQuantity[i]);
            }
            time += 8f;
            return time;
        }

        protected override void CheckForInconsistencies()
        {
            base.CheckForInconsistencies();
            if(Spices == null)
            {
                Spices = new List<ProductPartStats>();
            }
            if(SpiceQuantity == null)
            {
                SpiceQuantity = new List<int>();
            }
        }
    }
}
