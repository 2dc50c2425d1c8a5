/*
 * Recipe component data for dough. It derives the dough ids produced by the component's final
 * knead actions, keeps the serialized dough layers of earlier components, and builds the
 * per-action instruction text, regenerating the instructions when none are stored.
 */
using System.Collections.Generic;
using RecipesComponentData;
using UnityEngine;

namespace Baking.RecipesComponentData
{
    [System.Serializable]
    public class BakingDoughComponentData : ComponentData
    {
        /// <summary>
        /// Computed on first read; when no final knead action yields an id, the list stays empty
        /// and is recomputed on every read.
        /// </summary>
        public List<int> ComponentDoughsIds
        {
            get
            {
                if (componentDoughsIds.Count == 0)
                {
                    componentDoughsIds = GetComponentDoughs();
                }

                return componentDoughsIds;
            }
        }
        
        public List<SerializedDoughCakeLayer> PreviousComponentsDoughs = new List<SerializedDoughCakeLayer>();
        List<int> componentDoughsIds = new List<int>();

        public List<ComponentInstructions> CustomInstructionByAction;
        
        /// <summary>
        /// Walks actions in order and adds one id per knead process marked as final dough,
        /// evaluated from its ingredients against the known dough recipes.
        /// </summary>
        public List<int> GetComponentDoughs()
        {
            List<int> result = new List<int>();

            foreach (Action action in actions)
            {
                if (action is ActionWithProcess actionWithProcess && actionWithProcess.ProcessAction != null)
                {
                    if (actionWithProcess.ProcessAction is KneadAction kneadAction && kneadAction.isFinalDough == true)
                    {
                        result.Add(Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(kneadAction.GetDoughIngredients()));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Clear runs on the old list before the reference is replaced, so passing the list already
        /// held leaves it empty, and any other holder of the old list sees it emptied.
        /// </summary>
        public void SetPreviousComponentsDoughs(List<SerializedDoughCakeLayer> prev)
        {
            PreviousComponentsDoughs.Clear();
            PreviousComponentsDoughs = prev;
        }

        public override List<string> GetDescription()
        {
            List<string> result = new List<string>();
            // Null or empty instructions are regenerated from the actions, then one description
            // string is built per instruction entry.
            if (CustomInstructionByAction == null || CustomInstructionByAction.Count == 0)
            {
                ResetCustomInstructions();
            }

            foreach (ComponentInstructions componentInstructions in CustomInstructionByAction)
            {
                result.Add(BuildStringFromComponentDescription(componentInstructions.InstructionParts));
            }

            return result;
        }

        public override void ResetCustomInstructions()
        {
            CustomInstructionByAction = GetInstructionsByAction();
        }
        
    }
}
