/*
 * Describes moving a dough or batter into a baking form and chooses which process may follow. The
 * dough comes from the first filtered prep work item, or else from selectedDough counted from 1
 * into FinalPossibleDoughs. FinalPossibleDoughs joins the base class doughs with doughs handed in
 * from other components. GetInstructions prints the transfer line and then the instructions of a
 * dough-alternating or temperature baking process when one is set, and CheckForInconsistencies
 * keeps the container a known baking form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RecipesComponentData 
{
    public class TransferIntoBakingFormAction : BakingDoughActionWithProcess, IPreviousDoughsNeedingAction
    {
        public int selectedContainer;
        public int selectedAction;
        public Baking.FormType formType;
        public List<Baking.SerializedDoughCakeLayer> prevComponentDoughs = new List<Baking.SerializedDoughCakeLayer>();
        /// <summary>
        /// Union adds component doughs after the base list, each distinct dough once.
        /// </summary>
        public override List<Baking.SerializedDoughCakeLayer> FinalPossibleDoughs => base.FinalPossibleDoughs.Union(PrevComponentDoughs).ToList();
        public List<Baking.SerializedDoughCakeLayer> PrevComponentDoughs 
        { 
            get => prevComponentDoughs; 
            set { prevComponentDoughs = value; }
        }

        /// <summary>
        /// Always offers no products, and assignments are ignored.
        /// </summary>
        public override List<int> AvailableProducts { get => new List<int>(); set { } }

        // weird hack that adds posibility to choose dough when added ingredient to fluid. but when IngredientsMillilitersVolumes is more than 0 dough can be recalculated (taking or adding new ingriedients)

        public override List<ProductPartStats> PreviousPrepWork
        {
            get => base.PreviousPrepWork;
            set { 
                // Only liquid prep work carrying the batter flavour is kept, so only batters reach
                // InputPrepWork through this path.
                base.PreviousPrepWork = value.Where(prod => prod.type == ProductType.Liquid && prod.takenFlavours.ContainsKey(BatterID)).ToList();
            }
        }

        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> instructions = new List<InstructionPart>();
            instructions.Add(GetTransferLocalization());

            if (ProcessAction != null)
            {
                AlternateWithDoughAction alternate;
                // A dough-alternating process gets the cake name to build its own lines; any
                // process type other than that and temperature baking adds nothing.
                if ((alternate = ProcessAction as AlternateWithDoughAction) != null)
                {
                    instructions.AddRange(alternate.GetCustomInstruction(GetCakeLocalization()));
                }
                else if (ProcessAction is BakeWithTemperatureAction)
                {
                    instructions.AddRange(ProcessAction.GetInstructions());
                }
            }

            return instructions;
        }

        string GetCakeLocalization()
        {
            // Prep work wins over a selected dough; a selectedDough of 0 means none and yields an
            // empty name. Example: selectedDough 2 reads FinalPossibleDoughs[1].
            if (InputPrepWork.Count > 0)
            {
                return Baking.AdditionalBakingRecipeEditorData.GetCakeLocalization(Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(InputPrepWork[0].takenFlavours)); 
            }
            else if (selectedDough > 0)
            {
                int doughIndex = selectedDough - 1;
                return Baking.AdditionalBakingRecipeEditorData.GetCakeLocalization(Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(FinalPossibleDoughs[doughIndex].IngredientsMillilitersVolumes));
            }

            return "";
        }

        InstructionPart GetTransferLocalization()
        {
            InstructionPart transfer = new InstructionPart();

            // The localization key is prefixed with "container" for Container forms and "dummy"
            // for every other form type.
            string formPrefix = formType == Baking.FormType.Container ? "container" : "dummy";

            string formIDstr = formPrefix + "_" + InputContainer.ID;
            transfer.LocId = "DLC_CC_rcp_transferx_intox";
            transfer.XValues = new string[] { GetCakeLocalization(), formIDstr };
            transfer.XValuesColors = new TextColor[] { TextColor.Orange, TextColor.Orange };
            transfer.Suffixes = new string[] { "." };
            transfer.SuffixesColors = new TextColor[1];
            transfer.AddNewLine = true;

            return transfer;
        }

        public override List<Type> GetPossibleContainerActions(List<ProductPartStats> containerProducts)
        {
            List<Type> possibleProcessActions = new List<Type>();

            possibleProcessActions.AddRange(Baking.AdditionalBakingRecipeEditorData.GetBakingcontainerSubActions(InputContainer.ID));

            return possibleProcessActions;
        }

        protected override void CheckForInconsistencies()
        {
            base.CheckForInconsistencies();
            // A missing container, or one whose ID matches no baking form, is replaced by the
            // first configured form, and formType is copied from it; the asset must list at least
            // one form.
            if (InputContainer == null || !Baking.AdditionalBakingRecipeEditorData.Asset.BakingForms.Any(x => x.FormID == InputContainer.ID))
            {
                var container = Baking.AdditionalBakingRecipeEditorData.Asset.BakingForms.First();
                InputContainer = new SerializableContainer(container.FormID);
                formType = container.FormType;
            }
        }
    }
}
