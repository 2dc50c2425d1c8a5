/*
 * Computes the result of blending: every input product and prepared input is cloned and merged
 * into one mixture product. The step gives a one-line instruction and a fixed work load of 20.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Editor;

namespace RecipesComponentData
{
    /// <summary>
    /// Blend step: everything in the blender becomes one mixture; solid products are blended in
    /// with their whole mass and flavour.
    /// </summary>
    public class BlendAction : Action
    {
        public override void CountResult()
        {
            // Union leaves out entries that appear in both input lists, by default equality.
            var allProducts = InputProducts.Union(InputPrepWork).Select(x => x.Clone()).ToList();

            float ignoredWeight;
            var mixture = ProductPartStats.PrepareFluid(allProducts,
                AdditionalEditorData.GetProductGroup(Constants.Me.fluidInfos.MixtureID).stats, out ignoredWeight,
                AdditionalEditorData.GameLogicMode);

            // Everything that is neither Liquid nor Spice adds its quantity times its flavour
            // value to its own flavour entry and its whole quantity to the mixture; 200 with
            // flavour value 0.5 adds 100 and 200.
            foreach (var product in allProducts.Where(x => !x.type.Is(ProductType.Liquid) && !x.type.Is(ProductType.Spice)))
            {
                if (!mixture.takenFlavours.ContainsKey(product.productID))
                {
                    mixture.takenFlavours.Add(product.productID, 0f);
                }
                mixture.takenFlavours[product.productID] += product.quantity * product.flavour.FlavourValue;
                mixture.quantity += product.quantity;
            }

            ResultProducts = new List<ProductPartStats> {mixture};
        }

        public override List<InstructionPart> GetInstructions()
        {
            var instructions = new List<InstructionPart>();
            instructions.Add(new InstructionPart
            {
                LocId = "desc_blend",
                Suffixes = new[] {"."},
                SuffixesColors = new TextColor[1],
                AddNewLine = true
            });
            return instructions;
        }

        public override float GetWorkLoad()
        {
            return 20;
        }
    }
}
