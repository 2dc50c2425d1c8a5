/*
 * Finds the fill resource data for a recipe and fill type in a list that starts empty and is
 * filled by the attribute-driven initialization.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using Pizza;

namespace Sushi.Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiBemarFillResourcesConfigurationNode))]
    public class SushiBemarFillResourcesConfiguration
    {
        /// <summary>
        /// Returns default when no entry matches. SingleOrDefault throws InvalidOperationException
        /// if two entries share both keys. Leaving out fillType searches Regular entries only.
        /// </summary>
        public SushiBemarFillResourcesData GetSushiBemarFillDataByRecipeId(
            int recipeId,
            BemarFillType fillType = BemarFillType.Regular)
        {
            return SushiBemarFillResourcesDataCollection.SingleOrDefault(x =>
                x.RecipeId == recipeId && x.FillType == fillType);
        }

        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<SushiBemarFillResourcesData> SushiBemarFillResourcesDataCollection { get; set; } = new();
    }
}
