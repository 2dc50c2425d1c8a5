using System.Collections.Generic;
using System.Linq;
using LanleTix;
using Assets.Scripts.UI.Editor;

namespace RecipesComponentData
{
    /// <summary>
    /// Separates combined products. The setters keep only CombinedProduct entries, and the
    /// instruction is "separate" followed by each distinct input.
    /// </summary>
    public class SeparateAction : Action
    {
        public override List<int> AvailableProducts
        {
            get => availableProducts;
            set => availableProducts = value.Where(x => AdditionalEditorData.GetProductGroup(x).type
                .Is(ProductType.CombinedProduct)).ToList();
        }

        public override List<ProductPartStats> PreviousPrepWork
        {
            get => base.PreviousPrepWork;
            set => base.PreviousPrepWork =
                value.Where(d => d.type.Is(ProductType.CombinedProduct)).ToList();
        }

        public override List<InstructionPart> GetInstructions()
        {
            // Union merges products and prep work; the DistinctBy below then leaves one entry per
            // HashedID.
            var distinctedInput = InputProducts.Union(InputPrepWork).ToList();
            var instructions = new List<InstructionPart>();
            var seasonPart = new InstructionPart
            {
                LocId = "desc_separate",
                Suffixes = new[] {" "},
                SuffixesColors = new TextColor[1]
            };
            instructions.Add(seasonPart);
            var usedDistinctedInput = distinctedInput.DistinctBy(x => x.HashedID).ToList();
            for(int i = 0; i < usedDistinctedInput.Count; i++)
            {
                // These entries carry no suffixes, so no separator or closing punctuation is added
                // between the listed products.
                seasonPart = new InstructionPart
                {
                    LocId = "product_" + usedDistinctedInput[i].productID,
                    ColorType = TextColor.Orange
                };
                instructions.Add(seasonPart);
            }
            return instructions;
        }
    }
}
