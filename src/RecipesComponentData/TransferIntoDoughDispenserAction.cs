/*
 * Describes moving a chosen dough into a dough dispenser and hands that dough to a following
 * squeeze action. The dough is picked by selectedDough, counted from 1 into FinalPossibleDoughs,
 * which adds doughs from other components to the base class list. A value of 0 leaves the
 * instruction without a dough name. SetupPostProcessAction passes the dough on to the process
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace RecipesComponentData 
{
    public class TransferIntoDoughDispenserAction : BakingDoughActionWithProcess, IPreviousDoughsNeedingAction
    {
        /// <summary>
        /// The only process type offered after this transfer.
        /// </summary>
        public static List<Type> possibleProcessActions = new List<Type>()
        {
            typeof(SqueezeIntoAction)
        };

        public int selectedAction;

        public List<Baking.SerializedDoughCakeLayer> prevComponentDoughs = new List<Baking.SerializedDoughCakeLayer>();

        public override List<Baking.SerializedDoughCakeLayer> FinalPossibleDoughs => base.FinalPossibleDoughs.Union(PrevComponentDoughs).ToList();
        public List<Baking.SerializedDoughCakeLayer> PrevComponentDoughs 
        { 
            get => prevComponentDoughs; 
            set
            {
                prevComponentDoughs = value;
            } 
        }

        /// <summary>
        /// Display names with "None" first, followed by the process type names.
        /// </summary>
        private List<string> actionNames
        {
            get
            {
                List<string> names = new List<string>() { "None" };
                names.AddRange(possibleProcessActions.Select(type => type.Name));
                return names;
            }
        }

        // weird hack that adds posibility to choose dough when added ingredient to fluid. but when IngredientsMillilitersVolumes is more than 0 dough can be recalculated (taking or adding new ingriedients)
        public override List<ProductPartStats> PreviousPrepWork
        {
            get => base.PreviousPrepWork;
            set
            {
                // Keeps only liquid prep work carrying the batter flavour.
                base.PreviousPrepWork = value.Where(prod => prod.type == ProductType.Liquid && prod.takenFlavours.ContainsKey(BatterID)).ToList();
            }
        }

        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> instructions = new List<InstructionPart>();

            InstructionPart instruction = new InstructionPart
            {
                LocId = "DLC_CC_rcp_trsfrx_into_dghdspr",
                Suffixes = new[] { "." },
            };

            // A selectedDough of 3, for example, names FinalPossibleDoughs[2].
            if (selectedDough > 0)
            {
                instruction.XValues = new[]{Baking.AdditionalBakingRecipeEditorData.GetCakeLocalization(
                                           Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(
                                           FinalPossibleDoughs[selectedDough - 1].IngredientsMillilitersVolumes))};
            }

            instruction.XValuesColors = new[] { TextColor.Orange };
            instruction.SuffixesColors = new TextColor[1];
            instruction.AddNewLine = true;

            instructions.Add(instruction);

            // Process instructions follow the transfer line.
            instructions.AddRange(GetProcessActionInstructions());

            return instructions;
        }

        public override void SetupPostProcessAction(Action a)
        {
            // Any action that is not a SqueezeIntoAction becomes null here and is left unchanged.
            SetupSqueezeAction(a as SqueezeIntoAction);
        }

        private void SetupSqueezeAction(SqueezeIntoAction squeezeIntoAction)
        {
            // Without a selected dough the squeeze action keeps whatever layers it already had.
            if (squeezeIntoAction == null || selectedDough <= 0)
            {
                return;
            }

            squeezeIntoAction.SetupData(FinalPossibleDoughs[selectedDough - 1]);
        }
    }
}
