/*
 * Holds the settings for a recipe step that puts a chosen dough into a baking form a set number of
 * times, and builds the matching recipe instruction text. SetupData stores the candidate doughs,
 * the cake layers already in the form and the form, and CheckForInconsistencies resets the form if
 * it is missing or unknown. The chosen dough is looked up through FinalPossibleDoughs by a
 * one-based selectedDough, where 0 means no dough. SetupBakeAction passes the stacked layers plus
 * the chosen dough and the input batters on to a follow-up bake step.
 */
using Spawnpoints;
using System.Collections.Generic;
using System.Linq;
using Baking;

namespace RecipesComponentData
{
    public class AlternateWithDoughAction : ActionWithProcess, IPreviousDoughsNeedingAction
    {
        /// <summary>
        /// Follow-up process steps this step can offer; only baking with a temperature is listed.
        /// </summary>
        public static List<System.Type> possibleActions = new List<System.Type>()
        {
            typeof(BakeWithTemperatureAction),
        };
        /// <summary>
        /// Display names for the follow-up choice: "None" comes first, then the name of each type
        /// in possibleActions in the same order.
        /// </summary>
        public static string[] actionsNames = new string[]
        {
            "None",
            typeof(BakeWithTemperatureAction).Name,
        };

        public List<Baking.SerializedDoughCakeLayer> previousCakeLayers = new List<Baking.SerializedDoughCakeLayer>();
        public List<Baking.SerializedDoughCakeLayer> possibleDoughs = new List<Baking.SerializedDoughCakeLayer>();
        public Baking.FormType formType;
        /// <summary>
        /// One-based choice into FinalPossibleDoughs; 0 stands for no dough, matching the leading
        /// "None" entry.
        /// </summary>
        public int selectedDough;
        public int nextActionIndex;
        public int numberOfAlternations;
        public string prevCakeLocID;
        /// <summary>
        /// Converts the one-based choice to a list index, e.g. selectedDough 2 gives index 1, and 0
        /// gives -1, so callers check selectedDough &gt; 0 before indexing.
        /// </summary>
        public int TrueSelectedDoughIndex => selectedDough - 1;
        public List<Baking.SerializedDoughCakeLayer> PrevComponentDoughs
        {
            get
            {
                return prevComponentDoughs;
            }
            set
            {
                prevComponentDoughs = value;
            }
        }

        /// <summary>
        /// Rebuilt on every read: possibleDoughs first, then any previous-component doughs not
        /// already present (Union drops duplicates by equality). A stored selectedDough is only
        /// meaningful while both lists keep the same contents and order.
        /// </summary>
        public List<Baking.SerializedDoughCakeLayer> FinalPossibleDoughs
        {
            get
            {
                return possibleDoughs.Union(PrevComponentDoughs).ToList();
            }
        }

        public List<Baking.SerializedDoughCakeLayer> prevComponentDoughs = new List<Baking.SerializedDoughCakeLayer>();

        public override void CountResult()
        {
        }

        public override List<ProductPartStats> PreviousPrepWork
        {
            get => base.PreviousPrepWork;

            // Keeps only liquid products whose flavours carry the batter key; a null value leaves
            // the base list untouched but still makes sure the backing list exists.
            set
            {
                if (previousPrepwork == null)
                {
                    previousPrepwork = new List<ProductPartStats>();
                }

                if (value != null)
                {
                    base.PreviousPrepWork = value.Where((ProductPartStats prod) => prod != null &&
                                            prod.type == ProductType.Liquid &&
                                            prod.takenFlavours.ContainsKey(BakingDoughActionWithProcess.BatterID)).ToList();
                }
            }
        }

        /// <summary>
        /// The list references are stored as given, not copied, so later changes by the caller show
        /// up here.
        /// </summary>
        public void SetupData(List<Baking.SerializedDoughCakeLayer> layers, List<Baking.SerializedDoughCakeLayer> prev, Baking.FormType formType, int formID)
        {
            possibleDoughs = layers;
            previousCakeLayers = prev;
            SetInputContainerForm(formID, formType);
        }

        /// <summary>
        /// Stores the previous cake's text so the multi-alternation instruction can show it as its
        /// first value.
        /// </summary>
        public List<InstructionPart> GetCustomInstruction(string previousCakeLocID)
        {
            this.prevCakeLocID = previousCakeLocID;
            return GetInstructions();
        }

        /// <summary>
        /// Prefers the flavours of the first input prep work; falls back to the chosen dough's
        /// ingredient volumes, and returns an empty string when there is neither.
        /// </summary>
        private string GetCakeLocalization()
        {
            if (InputPrepWork.Count > 0)
                return Baking.BakingRecipeComponent.prefix + Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(InputPrepWork[0].takenFlavours);
            if (selectedDough > 0)
                return Baking.BakingRecipeComponent.prefix + Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(FinalPossibleDoughs[TrueSelectedDoughIndex].IngredientsMillilitersVolumes);
            return "";
        }

        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> instructionsList = new List<InstructionPart>();

            // Steps hidden from the description contribute no lines at all, not even their process
            // action lines.
            if (IgnoreInDescription)
            {
                return instructionsList;
            }

            //                                            LocId, e.g "{0} is put on the {1} {2} times"
            // First instruction, example:                                             "Crepe            is put on the cake pan 1 times"
            // Orange highlight instruction parameters:                             {prev tool}      {cake name}     {number of alternations}.

            // OR
            // Second instruction if numberOfAlternations is 0, example:               "Crepe is put on the cake pan."
            // Orange highlight instruction parameters:                             {cake name}.

            InstructionPart instruction = new InstructionPart();
            if (numberOfAlternations > 0)
            {
                instruction.LocId = "DLC_CC_act_Xlay_Ytool_Ztimes";    // {0} is put the {1} {2} times
                instruction.XValues = new[] { prevCakeLocID, GetCakeLocalization(), numberOfAlternations.ToString() };
                instruction.XValuesColors = new[] { TextColor.Orange, TextColor.Orange, TextColor.Orange };     // Making XValues orange
                instruction.Suffixes = new[] { "." };
                instruction.SuffixesColors = new TextColor[1];
                instruction.AddNewLine = true;
            }
            else
            {
                instruction.LocId = "DLC_CC_rcp_addx_to_cakepan";    // {0} is put on cake pan
                instruction.XValues = new[] { GetCakeLocalization() };
                instruction.XValuesColors = new[] { TextColor.Orange };     // Making XValue orange
                instruction.Suffixes = new[] { "." };
                instruction.SuffixesColors = new TextColor[1];
                instruction.AddNewLine = true;
            }
            instructionsList.Add(instruction);
            // The follow-up process action's own lines come after this step's line.
            instructionsList.AddRange(GetProcessActionInstructions());

            return instructionsList;
        }

        /// <summary>
        /// Copies previousCakeLayers into a new list before adding the chosen dough, so the stored
        /// layers are not changed; InputContainer must already be set, which SetupData or
        /// CheckForInconsistencies ensures.
        /// </summary>
        private void SetupBakeAction(BakeWithTemperatureAction actionToSetup)
        {
            var resultDoughCakeLayers = new List<Baking.SerializedDoughCakeLayer>();
            resultDoughCakeLayers.AddRange(previousCakeLayers);
            if (selectedDough > 0)
                resultDoughCakeLayers.Add(FinalPossibleDoughs[TrueSelectedDoughIndex]);
            actionToSetup.SetData(InputContainer.ID, formType, resultDoughCakeLayers, InputPrepWork);
        }

        private void SetInputContainerForm(int formID, Baking.FormType formType)
        {
            InputContainer = new SerializableContainer(formID);
            this.formType = formType;
        }

        protected override void CheckForInconsistencies()
        {
            base.CheckForInconsistencies();
            // Falls back to the first configured baking form when no container exists or its ID
            // matches no known form; First() throws if no forms are configured.
            if (InputContainer == null || AdditionalBakingRecipeEditorData.Asset.BakingForms.Any(x => x.FormID == InputContainer.ID) == false)
            {
                var firstID = AdditionalBakingRecipeEditorData.Asset.BakingForms.First();
                SetInputContainerForm(firstID.FormID, firstID.FormType);
            }
        }
    }
}
