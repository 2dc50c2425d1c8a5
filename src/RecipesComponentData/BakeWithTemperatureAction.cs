/*
 * Describes a baking step at a given temperature and produces its "bake for X minutes in Y
 * degrees" instruction. SetData receives the form, the dough layers and the input batters from the
 * step that comes before, and keeps only the batter mixtures. Its temperature and the inherited
 * heating time are shown as orange values.
 */
using System.Collections.Generic;
using System.Linq;
using Baking;

namespace RecipesComponentData
{
    public class BakeWithTemperatureAction : ThermalAction
    {
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool calculateStats = false;

        public float temperature;

        public List<Baking.SerializedDoughCakeLayer> serializedDoughCakeLayers = new List<SerializedDoughCakeLayer>();
        public List<ProductPartStats> batters = new List<ProductPartStats>();

        public int formID = default;
        public Baking.FormType formType = default;

        /// <summary>
        /// Marks this thermal step as baking rather than another heating kind.
        /// </summary>
        public override GoodnesType thermalType => GoodnesType.ThermalBaking;

        public override void CountResult()
        {
        }

        public override List<ProductPartStats> PreviousPrepWork
        {
            get => base.PreviousPrepWork;

            // Keeps only products with product ID 103 whose flavours include the batter key from
            // BakingDoughActionWithProcess.
            set => base.PreviousPrepWork = value.Where(
                    (ProductPartStats prod) => prod.productID == 103 &&
                    prod.takenFlavours.ContainsKey(BakingDoughActionWithProcess.BatterID)).ToList();
        }

        /// <summary>
        /// Always returns exactly one line; heatingTime and temperature use plain ToString, so
        /// their formatting follows the current culture.
        /// </summary>
        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> instructionsList = new List<InstructionPart>();

            //                                            LocId, e.g "Bake for {0} minutes in {1} degrees"
            // First instruction, example:                                             "Bake for 20      minutes in 180     degrees."
            // Orange highlight instruction parameters                               heatingTime      temperature        dot

            InstructionPart postInstruction = new InstructionPart();
            postInstruction.LocId = "DLC_CC_act_bake_forX_inY";  // "Bake for {0} minutes in {1} degrees"
            postInstruction.Suffixes = new[] { "." };
            postInstruction.SuffixesColors = new TextColor[1];
            postInstruction.XValues = new[] { heatingTime.ToString(), temperature.ToString() };
            postInstruction.XValuesColors = new[] { TextColor.Orange, TextColor.Orange };     // Making XValues orange
            postInstruction.AddNewLine = true;

            instructionsList.Add(postInstruction);

            return instructionsList;
        }

        /// <summary>
        /// The layer list is stored by reference. The batter filter uses the mixture ID and batter
        /// key from configuration, not the ones in PreviousPrepWork.
        /// </summary>
        public virtual void SetData(int desiredFormID, Baking.FormType formType, List<Baking.SerializedDoughCakeLayer> doughCakeLayers, List<ProductPartStats> inputbatters)
        {
            formID = desiredFormID;
            this.serializedDoughCakeLayers = doughCakeLayers;
            this.formType = formType;
            this.batters = inputbatters
                .Where((ProductPartStats prod) => prod.productID == Constants.Me.fluidInfos.MixtureID &&
                        prod.takenFlavours.ContainsKey(Game.Configurations.Baking.Common.BatterID))
                .ToList();
        }
    }
}
