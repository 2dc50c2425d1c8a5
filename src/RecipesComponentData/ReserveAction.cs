/*
 * Sets aside earlier liquid prep work unchanged. The product setter ignores its value, and prep
 * work is filtered to liquids. CountResult copies each prep-work item into the result as a clone,
 * and the instruction names only the first one.
 */
using System.Collections.Generic;
using System.Linq;

namespace RecipesComponentData
{
    public class ReserveAction : Action
    {
        public override List<int> AvailableProducts
        {
            get => availableProducts;
            // Assignments are discarded, so availableProducts keeps whatever it already held.
            set {  } //nothing
        }

        public override List<ProductPartStats> PreviousPrepWork
        {
            get => previousPrepwork;
            set => previousPrepwork = value.Where(x => x.type.Is(ProductType.Liquid)).ToList();
        }

        public override void CountResult()
        {
            // Clears in place rather than allocating, so ResultProducts must already exist.
            ResultProducts.Clear();
            foreach(var product in InputPrepWork)
            {
                ResultProducts.Add(product.Clone());
            }
        }

        public override List<InstructionPart> GetInstructions()
        {
            var instructions = new List<InstructionPart>();
            // With no prep work there is nothing to name, so an empty instruction list is
            // returned.
            if (!InputPrepWork.Any())
                return instructions;
            var reservePart = new InstructionPart
            {
                LocId = "desc_Reserve",
                Suffixes = new[] {"."},
                SuffixesColors = new TextColor[1],
                XValues = new[] {"product_" + InputPrepWork[0].productID},
                XValuesColors = new[] {TextColor.Orange},
                AddNewLine = true
            };
            instructions.Add(reservePart);
            return instructions;
        }
    }
}
