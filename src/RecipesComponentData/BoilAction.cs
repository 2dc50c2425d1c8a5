/*
 * Defines the boiling step, reporting ThermalBoiling as its heat type and giving a single
 * instruction line for it.
 */
using System.Collections.Generic;

namespace RecipesComponentData
{
    /// <summary>
    /// Boiling step; the heat type is fixed as ThermalBoiling.
    /// </summary>
    public class BoilAction : ThermalAction
    {
        public override GoodnesType thermalType
        {
            get { return GoodnesType.ThermalBoiling; }
        }

        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> ret = new List<InstructionPart>();

            // bothSides picks the per-side wording; the heating time is shown in green with an "s"
            // suffix, so 45 reads "45s".
            var operationPart = new InstructionPart
            {
                LocId = bothSides ? "desc_boil_forEachSide" : "desc_boil_for",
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
