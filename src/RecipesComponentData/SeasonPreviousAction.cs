/*
 * Seasons whatever the directly preceding action produced, by loading clones of its results as
 * prep work before running the normal seasoning. For the first action in a component it returns
 * without touching the result.
 */
using System.Collections.Generic;

namespace RecipesComponentData
{
    public class SeasonPreviousAction : SeasonAction
    {
        public override void CountResult()
        {
            if (ThisActionIndex == 0) return;
            InputPrepWork = new List<ProductPartStats>();
            foreach(var product in AllActionsInComponent[ThisActionIndex - 1].ResultProducts)
            {
                InputPrepWork.Add(product.Clone());
            }
            base.CountResult();
        }
    }
}
