/*
 * Collects dough definitions from every dough configuration node and answers lookups by ingredient
 * set or by ID. Initialize, marked CustomInitialize, fills the list once and keeps the first
 * definition for each ID. The evaluation and find methods then search that list in load order.
 */
using Baking;
using Configuration;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[PropertyInitializeDefaultType(typeof(BakingCakeCoveringDefinitionConfigurationNode))]
public class BakingDoughDefinitionsConfiguration
{
    private List<DoughDefinition> DoughDefinitions { get; set; } = new List<DoughDefinition>();

    /// <summary>
    /// Returns the ID of the first definition, in load order, whose IngredientsAreValid check
    /// accepts the given map. Returns -1 when none matches, including when the list is empty.
    /// </summary>
    public int EvaluateDoughWithKnownRecipes(IReadOnlyDictionary<int, float> ingredients)
    {
        foreach (var doughDefinition in DoughDefinitions)
        {
            if (doughDefinition.IngredientsAreValid(ingredients))
                return doughDefinition.ID;
        }

        return -1;
    }
    public DoughType EvaluateDoughType(int doughID)
    {
        // An ID with no definition yields DoughType.Unknown, so callers get a value instead of
        // null.
        var doughDefinition = DoughDefinitions.Find(doughDefinition => doughDefinition.ID == doughID); 
        if(doughDefinition != null)
            return doughDefinition.DoughType;

        return DoughType.Unknown;
    }
    public DoughDefinition FindDoughDefinition(int doughID)
    {
        // Returns null when no definition has this ID.
        return DoughDefinitions.Find(doughDefinition => doughDefinition.ID == doughID);
    }

    [CustomInitialize]
    private void Initialize(ConfigurationNodesCollection configurationNodesCollection)
    {
        var doughConfigurations = configurationNodesCollection.GetNodes<BakingDoughDefinitionsConfigurationNode>();
        for (int i = 0; i < doughConfigurations.Count; ++i)
        {
            foreach (DoughDefinition def in doughConfigurations[i].DoughDefinitions)
            {
                // For a repeated ID, within one node or across nodes, the first loaded definition
                // stays and each later one is dropped with an error log.
                if (DoughDefinitions.Any(dough => dough.ID == def.ID) == false)
                {
                    DoughDefinitions.Add(def);
                }
                else
                {
                    Debug.LogError("DUPLICATED DOUGH DEFINITIONS IDS");
                }
            }
        }

        // Runs after the merge loop, so it receives the list built from every node.
        BakingDoughDefinitionsConfigurationNode.EnsureHomeMadeExists(DoughDefinitions);
    }

}
