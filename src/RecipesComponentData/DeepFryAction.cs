/*
 * Defines the deep frying step, reporting ThermalDeepFrying as its heat type and giving a single
 * instruction line for it.
 */
using System.Collections.Generic;

namespace RecipesComponentData
{
    /// <summary>
    /// Deep frying step in the fryer basket; the heat type is fixed as ThermalDeepFrying.
    /// </summary>
    public class DeepFryAction : ThermalAction
    {
        public override GoodnesType thermalType
        {
            get { return GoodnesType.ThermalDeepFrying; }
        }

        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> ret = new List<InstructionPart>();

            // bothSides picks the per-side wording; the heating time is shown in green with an "s"
            // suffix, so 60 reads "60s".
            var operationPart = new InstructionPart
            {
                LocId = bothSides ? "desc_deepFry_forEachSide" : "desc_deepFry_for",
                Suffixes = new[] {"."},
                SuffixesColors = new TextColor[1],
                XValues = new[] {heatingTime + "s"},
                XValuesColors = new[] {TextColor.Green},
                AddNewLine = true
            };
            ret.Add(operationPart);
            return ret;
        }
    }
}
