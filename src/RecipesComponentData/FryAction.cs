using System.Collections.Generic;

namespace RecipesComponentData
{
    /// <summary>
    /// Frying step in a pan or pot; the heat type is the thermal action's default, ThermalFrying.
    /// </summary>
    public class FryAction : ThermalAction
    {
        public override GoodnesType thermalType
        {
            get { return GoodnesType.ThermalFrying; }
        }

        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> ret = new List<InstructionPart>();

            var operationPart = new InstructionPart
            {
                LocId = bothSides ? "desc_fry_forEachSide" : "desc_fry_for",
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
