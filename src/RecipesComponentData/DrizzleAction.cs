/*
 * Narrows a seasoning step to liquid products and rewrites the inherited instructions into drizzle
 * text, with a millilitre amount after each product.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Editor;

namespace RecipesComponentData
{
    /// <summary>
    /// Drizzle step: like seasoning, but the products are drizzled with liquids measured in ml.
    /// </summary>
    public class DrizzleAction : SeasonAction
    {
        public override List<int> AvailableProducts
        {
            get => availableProducts;
            // Non-liquid products are dropped on assignment, so the stored list can be shorter
            // than the one given.
            set => availableProducts = value.Where(x => AdditionalEditorData.GetProductGroup(x).type
                .Is(ProductType.Liquid)).ToList();
        }

        public override List<InstructionPart> GetInstructions()
        {
            var instructions = base.GetInstructions();
            instructions[0].LocId = "desc_drizzle_with";
            for (int i = 1; i < instructions.Count; i++)
            {
                // Instruction 0 is the heading, so instruction i belongs to product i - 1; for
                // example, instruction 1 shows SpiceQuantity[0] as " [20ml]".
                instructions[i].Suffixes[0] = " [" + SpiceQuantity[i - 1] + "ml]";
            }
            return instructions;
        }
    }
}
