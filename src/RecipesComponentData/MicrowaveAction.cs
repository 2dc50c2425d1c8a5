/*
 * Marks the shared thermal step as microwave heating by reporting GoodnesType.ThermalMicrowave.
 * GetInstructions builds a part holding the heating time in seconds, and it returns the list it
 * creates.
 */
using System.Collections.Generic;

namespace RecipesComponentData
{
    public class MicrowaveAction : ThermalAction
    {
        public override GoodnesType thermalType
        {
            get
            {
                return GoodnesType.ThermalMicrowave;
            }
        }

        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> ret = new List<InstructionPart>();
            var operationPart = new InstructionPart
            {
                LocId = "lalala nie ma AjDi",
                Suffixes = new[] {"."},
                SuffixesColors = new TextColor[1],
                XValues = new[] {heatingTime + "s"},
                XValuesColors = new[] {TextColor.Green},
                AddNewLine = InputProducts.Count > 1
            };
            return ret;
        }
    }
}
