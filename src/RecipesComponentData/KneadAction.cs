/*
 * Computes the outcome of a kneading step in a recipe editor and produces its instruction text.
 * CountResult turns the input products and the chosen earlier doughs into baking stats through
 * GetInputBakingProductStats. It then asks the selected kneading tool whether it can work them.
 * The result is a solid dough in ResultDough, a batter or fluid in ResultProducts, or a mix of
 * loose products and spices. RefreshActionByIndex must run against the current action list so that
 * prevStepsDoughs, and with it FinalPossibleDoughs, reflects earlier knead results.
 */
using UnityEngine;
using System.Collections.Generic;
using Baking;
using System.Linq;
using String = System.String;

namespace RecipesComponentData 
{
    public class KneadAction : ActionWithTarget, IPreviousDoughsNeedingAction
    {
        public string doughName = "";
        /// <summary>
        /// Stored as an int and read through kneedingTool as a KneadingMachineToolsType value; the
        /// None value makes CountResult produce empty results.
        /// </summary>
        public int attachment;

        /// <summary>
        /// Holds one entry per result ingredient; HandleMarginsNumer pads it with zeros or trims it
        /// from the end whenever a dough or a detected batter is produced.
        /// </summary>
        public List<float> productsMargins = new List<float>();
        /// <summary>
        /// Earlier doughs fed into this step; their ingredient volumes are added to the stats
        /// alongside InputProducts.
        /// </summary>
        public List<SerializedDoughCakeLayer> chosenDoughs = new List<SerializedDoughCakeLayer>();
        public SerializedDoughCakeLayer ResultDough;
        public List<SerializedDoughCakeLayer> prevComponentDoughs = new List<SerializedDoughCakeLayer>();
        public List<SerializedDoughCakeLayer> prevStepsDoughs = new List<SerializedDoughCakeLayer>();
        public bool isFinalDough = false;
        public float divergenceMargin;
        public DoughType doughType;
        /// <summary>
        /// True when the step produced a dough with ingredients, or when any result product carries
        /// the batter flavour, so batters kept as products also count.
        /// </summary>
        public bool DoughInResult => ResultDough != null && ( ResultDough.IngredientsMillilitersVolumes.Count > 0 || ResultProducts.Any(prod => prod.takenFlavours.ContainsKey(Game.Configurations.Baking.Common.BatterID)));
        private KneadingMachineToolsType kneedingTool => (KneadingMachineToolsType)attachment;
        public List<SerializedDoughCakeLayer> PrevComponentDoughs { get => prevComponentDoughs; set => prevComponentDoughs = value; }
        /// <summary>
        /// Union keeps each distinct dough once, listing earlier-step doughs before component
        /// doughs.
        /// </summary>
        public List<SerializedDoughCakeLayer> FinalPossibleDoughs => prevStepsDoughs.Union(PrevComponentDoughs).ToList();

        public override void RefreshActionByIndex(List<Action> previousActions, int mainActionIndex)
        {
            // Cleared first so repeated refreshes do not pile up entries.
            prevStepsDoughs.Clear();

            for (int i = 0; i < mainActionIndex; i++)
            {
                // Only knead actions held as the process of an ActionWithProcess are inspected,
                // and only those with a non-empty ResultDough; batter results, which live in
                // ResultProducts, are not collected.
                if(previousActions[i] is ActionWithProcess actionWithProcess)
                {
                    if ((actionWithProcess.ProcessAction is KneadAction previousAction)
                        && previousAction.ResultDough != null
                        && previousAction.ResultDough.IngredientsMillilitersVolumes.Count > 0)
                    {
                        prevStepsDoughs.Add(previousAction.ResultDough);
                    }
                }
            }
        }


        /// <summary>
        /// Expects ResultDough to be set, as CountResult does. Reads ingredients from the solid
        /// dough when it has any, otherwise from the flavours of the first result product carrying
        /// the batter flavour, and returns an empty dictionary when neither exists.
        /// </summary>
        public Dictionary<int, float> GetDoughIngredients()
        {
            Dictionary<int, float> doughIngredientsDictionary = new Dictionary<int, float>();
            if(ResultDough.IngredientsMillilitersVolumes.Count > 0)
            {
                foreach (var ingredient in ResultDough.IngredientsMillilitersVolumes)
                {
                    doughIngredientsDictionary.Add(ingredient.Key, ingredient.Value);
                }
            }
            else
            {
                var batterProduct = ResultProducts.FirstOrDefault(prod => prod.takenFlavours.ContainsKey(Game.Configurations.Baking.Common.BatterID));
                if(batterProduct != null)
                {
                    foreach (var flavor in batterProduct.takenFlavours)
                    {
                        doughIngredientsDictionary.Add(flavor.Key, flavor.Value);
                    }
                }
            }

            return doughIngredientsDictionary;
        }
       
        public override void CountResult()
        {
            // Both outputs are reset before any early return, so a step with no tool or an
            // unusable tool reports an empty dough and no products.
            ResultDough = new SerializedDoughCakeLayer();
            ResultProducts = new List<ProductPartStats>();

            if (kneedingTool == KneadingMachineToolsType.None)
            {
                return;
            }

            List<BakingProductStats> stats = GetInputBakingProductStats(InputProducts, chosenDoughs);

            if(!AdditionalBakingRecipeEditorData.Asset.GetKneadingTool(kneedingTool).CanKneadWithAttachment(stats))
            {
                return;
            }

            // Evaluated once and reused below: a solid dough needs both a Dough kneading result
            // and enough binding products.
            bool isBindingProductsPrecentgeOverMinimum = stats.IsMinimumPercentageOfBindingProducts();
            KneadingResult kneedRes = stats.TryKnead();

                if (kneedRes == KneadingResult.Dough && isBindingProductsPrecentgeOverMinimum)
                {
                    Debug.Log("Created solid dough");
                    // Keeps a Filling or Dough choice made in the editor and replaces any other
                    // type with Dough.
                    if (doughType != DoughType.Dough && doughType != DoughType.Filling)
                    {
                        doughType = DoughType.Dough;
                    }

                    var doughIngredients = stats.CalculateDoughIngriedients();
                    var sum = doughIngredients.Sum(ingredient => ingredient.IngredientMilliliters);

                    foreach (var ingredient in doughIngredients)
                    {
                        // The count is the same on every pass, so the list ends with one margin
                        // per dough ingredient.
                        HandleMarginsNumer(doughIngredients.Count);
                        ResultDough.AddIngredientMilliliters(ingredient.IngredientID, ingredient.IngredientMilliliters);
                    }
                }
                else if (kneedRes == KneadingResult.Batter)
                {
                        // A batter that yields a semi-processed product ends the computation here;
                        // if creation returns null, control falls through to the fluid handling
                        // below.
                        ProductPartStats semiProcessedProduct = SemiProcessedProductsExtensions.CreateSemiProcessedProductStats(stats);
                        if (semiProcessedProduct != null)
                        {
                            ResultProducts.Add(semiProcessedProduct);
                            return;
                        }
                }

                // Reached for every outcome except a solid dough, including a Dough result without
                // enough binding products.
                if (!(kneedRes == KneadingResult.Dough && isBindingProductsPrecentgeOverMinimum))
                {
                    // Decides whether loose products are blended into the fluid: with enough
                    // binding products anything but a LooseProduct result counts as a blend,
                    // otherwise the configured blend evaluation must report Liquid.
                    bool isBlendResult = isBindingProductsPrecentgeOverMinimum
                        ? !(kneedRes == KneadingResult.LooseProduct)
                        : Game.Configurations.Baking.Common.EvaluateBlendOutput(stats) == KneadingResult.Liquid;

                    // Stays true only while every input is either a loose product set aside or a
                    // spice; any other input or any chosen dough clears it.
                    bool anyOtherIngredientExist = true;

                    List<ProductPartStats> mixtureFluidWithoutLooseProducts = new List<ProductPartStats>();
                    List<ProductPartStats> mixtureLooseProducts = new List<ProductPartStats>();

                    foreach (var item in InputProducts)
                    {
                        if (!isBlendResult && item.type == ProductType.LooseProduct)
                        {
                            mixtureLooseProducts.Add(item.Clone());
                        }
                        else
                        {
                            if (item.type != ProductType.Spice)
                            {
                                anyOtherIngredientExist = false;
                            }
                            mixtureFluidWithoutLooseProducts.Add(item.Clone());
                        }
                    }

                    // Chosen doughs always go into the fluid, as their ingredient volumes
                    // converted back to product stats.
                    foreach (var dough in chosenDoughs)
                    {
                        anyOtherIngredientExist = false;
                        mixtureFluidWithoutLooseProducts.AddRange(dough.IngredientsMillilitersVolumes.GetStatsFromInredientsDictionary());
                    }

                    // Example: with no chosen dough and no blend, inputs that are only a
                    // LooseProduct and a Spice keep the flag true and go to
                    // MixLooseProductsAndSpices; adding any other input makes a fluid instead.
                    if (!anyOtherIngredientExist)
                    {
                        // A batter result with enough binding products is classified as batter and
                        // changes doughType; otherwise the fluid is created without that flag.
                        bool batterBecauseOfNutsDetected = kneedRes == KneadingResult.Batter && isBindingProductsPrecentgeOverMinimum;
                        ProductPartStats classifiedFluid = mixtureFluidWithoutLooseProducts.CreateFluid(batterBecauseOfNutsDetected);

                        if(batterBecauseOfNutsDetected)
                        {
                            // Keeps one margin per flavour of the batter, minus one.
                            HandleMarginsNumer(classifiedFluid.takenFlavours.Count - 1);

                            doughType = DoughType.Batter;
                        }


                        ResultProducts.Add(classifiedFluid);
                        // Loose products set aside stay as separate result parts next to the
                        // fluid.
                        ResultProducts.AddRange(mixtureLooseProducts);
                    }
                    else
                    {
                        List<ProductPartStats> inputClone = new List<ProductPartStats>();
                        // Inputs are cloned so mixing does not change the InputProducts entries.
                        InputProducts.ForEach(prod => inputClone.Add(prod.Clone()));

                        ResultProducts.AddRange(inputClone.MixLooseProductsAndSpices());
                    }
                }
        }

        /// <summary>
        /// Trims from the end or pads with zeros until productsMargins has wantedCount entries,
        /// keeping existing values at lower indices; for example a count of 5 and wantedCount 3
        /// removes indices 4 and 3, while wantedCount 7 appends two zeros.
        /// </summary>
        private void HandleMarginsNumer(int wantedCount)
        {
            if (productsMargins.Count > wantedCount)
            {
                for (int i = productsMargins.Count - 1; i >= wantedCount; i--)
                {
                    productsMargins.RemoveAt(i);
                }
            }
            else if (productsMargins.Count < wantedCount)
            {
                for (int i = productsMargins.Count; i < wantedCount; i++)
                {
                    productsMargins.Add(0);
                }
            }
        }

        /// <summary>
        /// Produces one line naming the kneading tool localized for the current attachment.
        /// </summary>
        public override List<InstructionPart> GetInstructions()
        {
            List<InstructionPart> instructions = new List<InstructionPart>();

            InstructionPart toolText = new InstructionPart
            {
                LocId = "DLC_CC_RecipM_KndM_mixUsing",
                XValues = new[] { Baking.AdditionalBakingRecipeEditorData.Asset.GetKneadingToolLocalization(kneedingTool) },
                XValuesColors = new[] { TextColor.Orange },
                Suffixes = new[] { "." },
                SuffixesColors = new TextColor[1],
                AddNewLine = true
            };
            instructions.Add(toolText);

            return instructions;
        }

        /// <summary>
        /// Builds the flat stats list CountResult evaluates: mixture parts contribute the stats of
        /// their taken tastes, other parts their own stats, then each dough contributes stats
        /// derived from its ingredient volumes.
        /// </summary>
        public List<BakingProductStats> GetInputBakingProductStats(List<ProductPartStats> list, List<SerializedDoughCakeLayer> inputCakes)
        {
            List<BakingProductStats> stats = new List<BakingProductStats>();

            foreach (ProductPartStats part in list)
            {
                if (part.productID == Constants.Me.fluidInfos.MixtureID)
                {
                    stats.AddRange(part.GetTakenTastesBakingStats());
                }
                else
                {
                    stats.AddRange(part.GetBakingProductStats());
                }
            }

            foreach (var dough in inputCakes)
            {
                stats.AddRange(BakingProductStats.GetBakingProductStats(dough.IngredientsMillilitersVolumes));
            }

            return stats;
        }
    }
}
