/*
 * Puts products onto a skewer. The setters keep only entries whose type counts as a product.
 * GetInstructions writes the skewer line, then appends the optional process action's own
 * instructions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.UI.Editor;

namespace RecipesComponentData
{
    public class SkewerAction : ActionWithProcess
    {
        public override List<int> AvailableProducts
        {
            get => availableProducts;
            set => availableProducts = 
                value.Where(
                    x => AdditionalEditorData.GetProductGroup(x).type.IsProduct()).ToList();
        }

        public override List<ProductPartStats> PreviousPrepWork
        {
            get => previousPrepwork;
            set => previousPrepwork = value.Where(x => x.type.IsProduct()).ToList();
        }

        public override List<InstructionPart> GetInstructions()
        {
            var instructions = new List<InstructionPart>();
            var peelPart = new InstructionPart
            {
                LocId = "desc_skewer",
                XValuesColors = new[] {TextColor.Orange},
                Suffixes = new[] {"."},
                SuffixesColors = new TextColor[1],
                AddNewLine = true
            };
            instructions.Add(peelPart);
            // The process action is optional. When it is absent, the output is just the skewer
            // line.
            if (ProcessAction != null)
            {
                instructions.AddRange(ProcessAction.GetInstructions());
            }
            return instructions;
        }
    }
}
