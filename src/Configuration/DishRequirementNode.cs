/*
 * Editor asset that holds a designer's settings for a quest requirement about preparing dishes.
 * CreateRuntimeRequirement passes them on unchanged to a new DishRequirement for the quest that
 * owns it.
 */
using System;
using Shelter.Requirements;
using UnityEngine;
using Shelter;

namespace Configuration {

[CreateAssetMenu(fileName = "DishRequirement", menuName = "Shelter/Quest Requirement/Dish Requirement")]
public class DishRequirementNode : QuestRequirementNode
{
    [Tooltip("Leave empty for any recipe.")]
    [SerializeField] private Recipe acceptedRecipe;
    [Tooltip("Filter recipes by their origin faction. Ignored if acceptedRecipe field is not empty.")]
    [SerializeField] private int factionSourceId = -1;
    [Tooltip("Leave empty for no requirement")]
    [SerializeField] private ProductGroup requiredProduct;
    [Tooltip("Required number of stars (recipe preparation grade). Leave 0 for no requirement.")]
    [Range(0, 5)]
    [SerializeField] private int dishQualityRequirement;
    [Tooltip("Leave 0 for no requirement.")]
    [SerializeField] private int radiationRequirement;
    [Tooltip("How many dishes need to be prepared.")]
    [SerializeField] private int requiredCount = 1;
    [Tooltip("If selected, all assigned dishes will have to be different recipes.")]
    [SerializeField] private bool differentRecipes = false;

    public override FactionQuestRequirement CreateRuntimeRequirement(Shelter.FactionQuest owner)
    {
        // Each call builds a separate DishRequirement. Arguments follow the DishRequirement
        // constructor's order, which here matches the order of the fields.
        return new DishRequirement(owner, acceptedRecipe, factionSourceId, requiredProduct, dishQualityRequirement, radiationRequirement, requiredCount, differentRecipes);
    }
}

}
