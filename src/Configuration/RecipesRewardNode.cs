/*
 * Quest reward asset that unlocks each listed recipe through RecipesManager. It shows one tile per
 * recipe, using the recipe image and a key built from its ID.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration {

using Shelter;

[CreateAssetMenu(fileName = "RecipeUnlock", menuName = "Shelter/Quest Reward/Recipe Unlock")]
public class RecipesRewardNode : QuestRewardNode
{
    [SerializeField] private List<Recipe> recipesToUnlock;
    [SerializeField] private string locId;

    public override string LocId => locId;
    public IReadOnlyList<Recipe> RecipesToUnlock => recipesToUnlock;

    public override void Apply()
    {
        foreach (var recipe in recipesToUnlock)
        {
            RecipesManager.Me.UnlockRecipe(recipe);
        }
    }

    public override List<TileData> GetRewardTiles()
    {
        // Capacity is set to the recipe count, since exactly one tile is added per recipe.
        var tiles = new List<TileData>(recipesToUnlock.Count);
        foreach (var recipe in recipesToUnlock)
        {
            // The detail key comes from the recipe ID, so ID 12 gives recipe_12.
            tiles.Add(new TileData(recipe.image, "DLC_CC_tag_Recipe", $"recipe_{recipe.ID}"));
        }

        return tiles;
    }
}

}
