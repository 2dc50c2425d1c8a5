/*
 * Supplies the rows and badge ids for the recipe list tabs. One provider lists unlocked sushi
 * sets; the other lists unlocked sushi recipes restricted to the serialized recipe types. Each
 * provider narrows its list by the ingredient filter unless that filter is empty. Badge ids come
 * from the whole configured list, including recipes that are still locked.
 */
using System.Collections.Generic;
using System.Linq;
using Sushi.GUI.Phone.Recipes;
using UnityEngine;

namespace Sushi.GUI.Phone
{
   public abstract class RecipeTabDataProvider : MonoBehaviour
   {
      public abstract IEnumerable<RecipeListPanelElementData> GetListElements(RecipeFilter filter);
      public abstract List<NotificationBadgeId> GetBadgeIds();
      /// <summary>
      /// Both subclasses here keep the default of true. The list view uses this value to show the
      /// filter button and accept the filter shortcut.
      /// </summary>
      public virtual bool DoesSupportFilters
      {
         get
         {
            return true;
         }
      }
   }

   public class SetsTabDataProvider : RecipeTabDataProvider
   {
      public override IEnumerable<RecipeListPanelElementData> GetListElements(RecipeFilter filter)
      {
         // Filtering runs before the unlock check, and the results are built lazily on each
         // enumeration.
         var recipes = Game.Configurations.Sushi.Recipes.Sets;
         return ApplyFilter(recipes, filter)
            .Where(recipe => Game.CurrentSushiGameService.Recipes.IsUnlocked(recipe))
            .Select(recipe => new SetRecipeElementData(recipe));
      }

      public override List<NotificationBadgeId> GetBadgeIds()
      {
         return Game.Configurations.Sushi.Recipes.Sets.Select(x => new NotificationBadgeId(x.RecipeId, BadgeType.SetRecipe)).ToList();
      }

      private IEnumerable<SushiSet> ApplyFilter(IReadOnlyList<SushiSet> sushiSetRecipes, RecipeFilter recipeFilter)
      {
         if (recipeFilter.IsEmpty)
         {
            return sushiSetRecipes;
         }

         // A set passes when at least one of its elements resolves to a sushi recipe that needs
         // any filtered ingredient. For example, with filter {rice}, a set whose second element
         // needs rice passes even if its other elements do not.
         return sushiSetRecipes.Where(setRecipe =>
         {
            return setRecipe.SushiSetElements.Any(element =>
            {
               if (Game.Configurations.Sushi.Recipes.TryGetSushiRecipe(element.RecipeId, out SushiRecipe compositionRecipe))
               {
                  var sushiProds = compositionRecipe.RequiredProducts;
                  return recipeFilter.ingredients.Exists(filterIngrId => sushiProds.Any(x => x.ProductData.ProductId == filterIngrId));
               }

               // Elements whose recipe id cannot be resolved never match.
               return false;
            });
         });
      }
   }

   public class SushiTabDataProvider : RecipeTabDataProvider
   {
      [SerializeField]
      private List<SushiRecipe.Type> recipeTypes;

      public override IEnumerable<RecipeListPanelElementData> GetListElements(RecipeFilter filter)
      {
         IEnumerable<SushiRecipe> filteredSushiRecipes = Game.Configurations.Sushi.Recipes.SushiRecipes
            .Where(x => recipeTypes.Contains(x.RecipeType))
            .Where(recipe => Game.CurrentSushiGameService.Recipes.IsUnlocked(recipe));

         return ApplyFilter(filteredSushiRecipes, filter)
            .Select(recipe => new SushiRecipeElementData(recipe));
      }

      public override List<NotificationBadgeId> GetBadgeIds()
      {
         return Game.Configurations.Sushi.Recipes.SushiRecipes.Where(x => recipeTypes.Contains(x.RecipeType)).Select(x => new NotificationBadgeId(x.RecipeId, BadgeType.SushiRecipe)).ToList();
      }

      private IEnumerable<SushiRecipe> ApplyFilter(IEnumerable<SushiRecipe> sushiRecipes, RecipeFilter filter)
      {
         if (filter.IsEmpty)
         {
            return sushiRecipes;
         }

         // Composition recipes always pass the filter. Other recipes pass when any required
         // product's id is in the filter's ingredients.
         return sushiRecipes.Where(recipe =>
            recipe.RecipeType == SushiRecipe.Type.Composition ||
            recipe.RequiredProducts.Any(productRecord => filter.ingredients.Contains(productRecord.ProductData.ProductId))
         );
      }
   }
}
