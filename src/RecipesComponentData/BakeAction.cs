/*
 * Defines the baking step, reporting ThermalBaking as its heat type and giving a single
 * instruction line for it.
 */
using System.Collections.Generic;

namespace RecipesComponentData
{
    /// <summary>
    /// Baking step on a baking tray; the heat type is fixed as ThermalBaking.
    /// </summary>
    public class BakeAction : ThermalAction
    {
        public override GoodnesType thermalType
        {
            get { return GoodnesType.ThermalBaking; }
        }

        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> ret = new List<InstructionPart>();

            // bothSides picks the per-side wording; the heating time is shown in green with an "s"
            // suffix, so 30 reads "30s".
            var operationPart = new InstructionPart
            {
                LocId = bothSides ? "desc_bake_forEachSide" : "desc_bake_for",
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
