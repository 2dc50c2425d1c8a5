/*
 * Base for recipe steps that work with dough, gathering the doughs produced by earlier kneading
 * steps in the same component. GetProductsFromPreviousSteps rebuilds that list, and derived steps
 * expose it through FinalPossibleDoughs. The names list prepends "None", so a name's index is the
 * dough's index plus one.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace RecipesComponentData
{
    public class BakingDoughActionWithProcess : ActionWithProcess
    {
        /// <summary>
        /// Flavour key used to recognise batter products in the prep-work filters of the baking
        /// steps.
        /// </summary>
        public static int BatterID = 2165;
        public int selectedDough;
        public List<Baking.SerializedDoughCakeLayer> prevStepsDoughs = new List<Baking.SerializedDoughCakeLayer>();

        public virtual List<Baking.SerializedDoughCakeLayer> FinalPossibleDoughs
        {
            get { return prevStepsDoughs; }
        }

        protected string[] GetPossibleDoughsNames(bool includeNone = true)
        {
            // Index 0 is "None", so the name at index i matches FinalPossibleDoughs[i - 1].
            var allNames = FinalPossibleDoughs.Select((serializedDough) => serializedDough.SerializedName).ToList();
            allNames.Insert(0, "None");
            return allNames.ToArray();
        }

        public override void GetProductsFromPreviousSteps()
        {
            // Cleared first so repeated calls do not pile up duplicates.
            prevStepsDoughs.Clear();
            base.GetProductsFromPreviousSteps();
            // Scans only the steps before this one, in order, and takes kneading results that have
            // at least one ingredient volume.
            for (int i = 0; i < ThisActionIndex; i++)
            {
                if (AllActionsInComponent[i] is ActionWithProcess actionWithProcess)
                {
                    if (actionWithProcess.ProcessAction is RecipesComponentData.KneadAction kneadAction && kneadAction.ResultDough != null && kneadAction.ResultDough.IngredientsMillilitersVolumes.Count > 0)
                    {
                        prevStepsDoughs.Add(kneadAction.ResultDough);
                    }
                }
            }
        }

        public virtual void SetupPostProcessAction(RecipesComponentData.Action a)
        {
        }

    }
}
