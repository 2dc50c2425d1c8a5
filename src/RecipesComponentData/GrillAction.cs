/*
 * Turns the shared thermal step into grilling by reporting GoodnesType.ThermalGrilled. It also
 * emits a single instruction line that gives the heating time in seconds, worded per side when
 * bothSides is set.
 */
using System.Collections.Generic;

namespace RecipesComponentData
{
    public class GrillAction : ThermalAction
    {
        public override GoodnesType thermalType
        {
            get { return GoodnesType.ThermalGrilled; }
        }


        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> ret = new List<InstructionPart>();

            var operationPart = new InstructionPart
            {
                LocId = bothSides ? "desc_grill_03_forEachSide" : "desc_grill_04_for",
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
