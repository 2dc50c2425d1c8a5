using System.Collections.Generic;
using System;
using System.Linq;

namespace Baking
{
    /// <summary>
    /// Holds basic config data from which bindary hashtags can be created
    /// Eg. can compare a cake to a set of recipes and then add a correspoinding hashtag
    /// </summary>
    [Serializable]
    public class NonFlagBinaryHashtagsData
    {
        /// <summary>
        /// Tag added when the cake matches a recipe; recipe-defined hashtags are appended after it.
        /// </summary>
        [UnityEngine.SerializeField] private string cakeMachesRecipeTag;
        [UnityEngine.SerializeField] private string cakeDoesNotMachRecipeTag;

        /// <summary>
        /// Tag added only when the count of top hashtags is strictly greater than
        /// minNumberOfTopHashtags, so a value of 2 needs at least 3.
        /// </summary>
        [UnityEngine.SerializeField] private string cakeHasNumberOfTopHashtags;
        [UnityEngine.SerializeField] private int minNumberOfTopHashtags;

        [UnityEngine.SerializeField] private string ComplexityCategoryName;
        /// <summary>
        /// Assumes list of complexities is ordered asending by interaction points
        /// </summary>
        [UnityEngine.SerializeField] private int[] ComplexityThresholdsTable;
        /// <summary>
        /// Returns name of hashtag category used to calculate complexity
        /// </summary>
        public string ComplexityHashtagCategoryName { get { return ComplexityCategoryName; } }

        /// <summary>
        /// Get cake complexity based on ordered list of cake complexity categories and cake iteraction points
        /// Assumes list of complexities is ordered asending by interaction points
        /// </summary>
        public string GetCakeComplexity( float interactionPoints )
        {
            // An unknown category, or fewer hashtags than the computed index, yields an empty
            // string rather than an exception.
            HashtagCategoryData categoryData = Game.Configurations.Baking.HashtagsConfiguration.GetCategoryData( ComplexityCategoryName );
            int cakeMasterpieceIndex = GetCakeMasterpieceIndex( interactionPoints );
            if ( categoryData != null && categoryData.AvailableHashtags != null && categoryData.AvailableHashtags.Count > cakeMasterpieceIndex )
                return categoryData.AvailableHashtags.ElementAt( cakeMasterpieceIndex ).Key;
            else
                return "";
        }

        /// <summary>
        /// Assumpes Cake complexity categories are ordered asending by hashtag points
        /// </summary>
        public List<string> GetComplexityHashtagsAscending()
        {
            List<string> tags = new List<string>();
            HashtagCategoryData categoryData = Game.Configurations.Baking.HashtagsConfiguration.GetCategoryData( ComplexityCategoryName );
            if ( categoryData != null )
                tags.AddRange( categoryData.AvailableHashtags.Keys );
            return tags;
        }
        /// <summary>
        /// Fills tags based on non-flag category 
        /// </summary>
        public List<string> GetNonFlagBinaryHashtags( Cake cakeData )
        {
            List<string> tags = new List<string>();

            if ( MatchesMinNumberOf( cakeData.GetAllHashtags() ) )
                tags.Add( cakeHasNumberOfTopHashtags );

            // Check if includes all geometric hashtags from recipe or not
            int recipeId = Game.Configurations.Baking.Recipes.EvaluateCakeWithRecipes( cakeData );
            // Recipes.EvaluateCakeWithRecipes returns -1 when no recipe matches; exactly one of
            // the match or no-match tags is always added.
            if ( recipeId != -1 )
            {
                tags.Add( cakeMachesRecipeTag );
                IReadOnlyList<string> recipeExtraHashtags = Game.Configurations.Baking.Recipes.GetRecipeHashtags( recipeId );
                if ( recipeExtraHashtags.Count > 0 )
                    tags.AddRange( recipeExtraHashtags );
            }
            else
                tags.Add( cakeDoesNotMachRecipeTag );

            string complexity = GetCakeComplexity( cakeData.GetInteractionPoints() );
            // A cake with zero interaction points gets no complexity tag, even though index 0
            // would resolve to the lowest category.
            if ( !string.IsNullOrEmpty( complexity ) && cakeData.GetInteractionPoints() != 0 )
                tags.Add( complexity );

            return tags;
        }
        /// <summary>
        /// Check if cake has enough top hashtags. Code replicates logic from Cake class. Cake cannot be used hare as its method accept sorted hashtags
        /// <returns><c>true</c>, if raw was matchesed, <c>false</c> otherwise.</returns>
        /// </summary>
        private bool MatchesMinNumberOf( Dictionary<string, float> hashtags )
        {
            // Each hashtag is judged against the sum of all hashtag points, so adding any hashtag
            // can push others below the top threshold.
            float allHashPoints = hashtags.Sum( hash => hash.Value );
            return hashtags.Count( hash => BakingHashtag.IsTopHashtag( hash.Value, allHashPoints ) ) > minNumberOfTopHashtags;
        }

        /// <summary>
        /// Asuming the list in cake masterpiece is ordered from easiest to most challenging
        /// </summary>
        private int GetCakeMasterpieceIndex( float cakeInteractionpoints )
        {
            // Scanning from the highest threshold down returns the largest threshold not above the
            // points; with a null table, or points below every threshold, the index is 0.
            if ( ComplexityThresholdsTable != null )
                for ( int i = ComplexityThresholdsTable.Length - 1; i >= 0; i-- )
                    if ( cakeInteractionpoints >= ComplexityThresholdsTable[ i ] )
                        return i;

            return 0;
        }
    }
}
