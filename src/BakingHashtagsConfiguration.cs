/*
 * Turns baking configuration into hashtag answers: categories and their hashtags, binary hashtags
 * derived from products and coverings, complexity tags, and strength levels with their icons and
 * colors. Initialize builds the category dictionary from the hashtags node, and every category
 * query reads that dictionary, so Initialize must run first. Binary hashtags start as the full
 * enabled set and are narrowed with ExcludeStrings using the flags of each product or covering.
 * Recipe queries merge recipe hashtags with these binary tags and deduplicate the result.
 */
using Baking;
using Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BakingHashtagsConfiguration
{
    /// <summary>
    /// Filled from the node's NonBinaryHashtags property. Complexity queries and non-flag hashtag
    /// queries delegate to it.
    /// </summary>
    [PropertyInitialize(SourceObjectType = typeof(BakingHashtagsConfigurationNode), CustomPropertyName = "NonBinaryHashtags")]
    private NonFlagBinaryHashtagsData NonFlagBinaryHashtagsData { get; set; }

    [PropertyInitialize(SourceObjectType = typeof(BakingHashtagsConfigurationNode), CustomPropertyName = "ConnectedCategories")]
    private List<HashtagConnectedCategoriesData> HashtagConnectedCategoriesDatasInternal { get; set; }
    /// <summary>
    /// Read-only view over the initialized list, so callers of this type cannot add or remove
    /// entries.
    /// </summary>
    public IReadOnlyList<HashtagConnectedCategoriesData> HashtagConnectedCategoriesDatas { get { return HashtagConnectedCategoriesDatasInternal; } }

    [PropertyInitialize(SourceObjectType = typeof(BakingHashtagsConfigurationNode))]
    public float TopHashtagsThreshold { get; private set; }

    [PropertyInitialize(SourceObjectType = typeof(BakingHashtagsStrengthConfigurationNode))]
    public TagsStrengthIconDictionary TagsStrengthIcons { get; set; }        

    [PropertyInitialize(SourceObjectType = typeof(BakingHashtagsStrengthConfigurationNode), CustomPropertyName = "HashTagIntensityRangesToStrength")]
    public HashTagIntensityToStrengthDictionary TagsStrengthIntensityRanges { get; set; }

    [PropertyInitialize(SourceObjectType = typeof(BakingHashtagsStrengthConfigurationNode))]
    public HashtagStrengthColorDictionary TagsStrengthColors { get; set; }

    public object Stringbuilder { get; private set; }

    /// <summary>
    /// Keyed by category name. Because TryFetchData uses Dictionary.Add, two categories with the
    /// same name in the node throw an ArgumentException.
    /// </summary>
    private Dictionary<string, HashtagCategoryData> HashtagCategories
    {
        get;
        set;
    }

    public string ComplexityHashtagCategoryName
    {
        get
        {
            return NonFlagBinaryHashtagsData.ComplexityHashtagCategoryName;
        }
    }

    [CustomInitialize]
    void Initialize(ConfigurationNodesCollection configurationNodesCollection)
    {
        // Recreated before fetching, so a repeated Initialize call does not hit duplicate keys
        // left from an earlier call.
        HashtagCategories = new Dictionary<string, HashtagCategoryData>();
        TryFetchData(configurationNodesCollection); 
    }

    void TryFetchData(ConfigurationNodesCollection configurationNodesCollection)
    {
        var data = configurationNodesCollection.GetNode<BakingHashtagsConfigurationNode>();
        foreach (var category in data.HashtagCategories)
        {
            HashtagCategories.Add(category.CategoryName, category);
        }
    }

    public string GetCakeComplexity(float cakeInteractionPoints)
    {
        return NonFlagBinaryHashtagsData.GetCakeComplexity(cakeInteractionPoints);
    }

    public List<string> GetComplexityHashtagsAscending()
    {
        return NonFlagBinaryHashtagsData.GetComplexityHashtagsAscending();
    }

    public List<string> GetCakeBinaryHashtags(Cake cakedata)
    {
        // The product-derived and covering-derived binary lists are combined with ANDLists. The
        // non-flag hashtags and the cake's form hashtags are then added with Union, which also
        // drops duplicates.
        var hashtagsList = GetBinaryHashtagsFromProducts(cakedata.GetAllCakeIngredientsIDs(true, true)).ANDLists(GetBinaryhashtagsFromCovering(cakedata.GetAllCakeCoveringsNames()))
            .Union(NonFlagBinaryHashtagsData.GetNonFlagBinaryHashtags(cakedata)).Union(cakedata.GetCakeFormHashtags()).ToList();

        return hashtagsList;
    }

    public List<string> GetBinaryhashtagsFromCovering(List<string> coveringsNames)
    {
        // Starts from every enabled binary hashtag and narrows it with each found covering's
        // flags. Unknown covering names are skipped, and an empty name list returns the full
        // enabled set.
        List<string> hashtagsList = GetAllBinaryHashtags();
        foreach (var coveringName in coveringsNames)
        {
            var covering = Game.Configurations.Baking.CakeCoverings.FindCakeCoveringDefinition(coveringName);
            if (covering != null)
            {
                hashtagsList = hashtagsList.ExcludeStrings(covering.BinaryHashtagsFlags);
            }
        }
        return hashtagsList;
    }

    public List<string> GetBinaryHashtagsFromProducts(List<int> productIds)
    {
        // Each product ID narrows the list by its flags. A product with no flags entry contributes
        // an empty flag list.
        List<string> hashtagsList = GetAllBinaryHashtags();

        foreach (var product in productIds)
        {
            var productFlags = Game.Configurations.Baking.Products.GetProductFlags(product);
            hashtagsList = hashtagsList.ExcludeStrings(productFlags);
        }

        return hashtagsList;
    }

    public List<string> GetAllBinaryHashtags()
    {
        var hashtagsList = new List<string>();
        foreach (var category in HashtagCategories)
        {
            foreach (var kvp in category.Value.AvailableHashtags)
            {
                // Only hashtags flagged true count as binary. A hashtag enabled in two categories
                // is added twice, because no Distinct is applied here.
                if(kvp.Value == false)
                {
                    continue;
                }

                hashtagsList.Add(kvp.Key);
            }
        }
        return hashtagsList;
    }

    public IReadOnlyCollection<string> GetHashtagsCategories()
    {
        // Returns the dictionary's live key collection rather than a copy.
        return HashtagCategories.Keys;
    }

    public IReadOnlyList<string> GetAllInGameHashtags()
    {
        var allHashtags = new List<string>();
        foreach (var category in HashtagCategories)
        {
            allHashtags.AddRange(category.Value.AvailableHashtags.Keys);
        }

        // Includes hashtags whether or not they are flagged as binary. Distinct removes hashtags
        // repeated across categories.
        return allHashtags.Distinct().ToList().AsReadOnly();
    }

    public IReadOnlyList<string> GetAllHashtagsFromCategory(string categoryName)
    {
        var hashtags = new List<string>();
        foreach (var category in HashtagCategories)
        {
            // Uses string.Equals, which is ordinal and case-sensitive. An unknown category name
            // yields an empty list.
            if (category.Key.Equals(categoryName))
            {
                hashtags.AddRange(category.Value.AvailableHashtags.Keys);
                break;
            }
        }
        return hashtags.Distinct().ToList().AsReadOnly();
    }

    public IReadOnlyList<string> GetAllHashtagsFromCategories(List<string> categoryNames)
    {
        var hashtags = new List<string>();
        foreach (var categoryName in categoryNames)
        {
            // Each per-category list is already distinct. The final Distinct removes hashtags
            // shared between categories.
            hashtags.AddRange(GetAllHashtagsFromCategory(categoryName));
        }
        return hashtags.Distinct().ToList().AsReadOnly();
    }

    /// <summary>
    /// Extracts all hashtags from a recipe. Order of function: recipe - already locked - binary
    /// </summary>
    public List<string> GetAllHashtagsFromRecipe(CakeRecipe recipe, bool withBinaryTags = false)
    {
        var hashtags = new List<string>();
        // Binary tags are added only on request, computed from the recipe's distinct ingredient
        // IDs.
        hashtags.AddRange(recipe.GetAllHashtagsFromRecipe());

        if (withBinaryTags)
            hashtags.AddRange(GetBinaryHashtagsFromProducts(recipe.GetDistinctIngredientsIDs()));

        return hashtags.Distinct().ToList();
    }

    /// <summary>
    /// Extracts the core hashtags from a recipe. Order of function: recipe - already locked - binary
    /// </summary>
    public List<string> GetMainHashtagsFromRecipe(CakeRecipe recipe, bool withBinaryTags = false)
    {
        var hashtags = new List<string>();
        // Only the Hashtag value of each main hashtag entry is taken.
        hashtags.AddRange(recipe.MainHashtags.Select(x => x.Hashtag));

        if (withBinaryTags)
            hashtags.AddRange(GetBinaryHashtagsFromProducts(recipe.GetDistinctIngredientsIDs()));

        return hashtags.Distinct().ToList();
    }

    public List<string> GetAllHashtagsFromAllRecipes(bool withBinaryTags = false)
    {
        List<string> hashtags = new List<string>();
        foreach (var recipe in Game.Configurations.Baking.Recipes.AllRecipes)
        {
            hashtags.AddRange(GetAllHashtagsFromRecipe(recipe, withBinaryTags));
        }

        return hashtags.Distinct().ToList();
    }

    public List<string> GetMainHashtagsFromAllRecipes(bool withBinaryTags = false)
    {
        List<string> hashtags = new List<string>();
        foreach (var recipe in Game.Configurations.Baking.Recipes.AllRecipes)
        {
            hashtags.AddRange(GetMainHashtagsFromRecipe(recipe, withBinaryTags));
        }

        return hashtags.Distinct().ToList();
    }

    public List<string> GetAllHashtagsFromAllRecipesFromCategories(List<string> categories, bool withBinaryTags = false)
    {
        List<string> hashtags = GetAllHashtagsFromAllRecipes(withBinaryTags);

        // Intersect keeps the category hashtags that appear in at least one recipe. The result
        // follows category order and has no duplicates.
        return GetAllHashtagsFromCategories(categories).Intersect(hashtags).ToList();
    }

    public List<string> GetMainHashtagsFromAllRecipesFromCategories(List<string> categories, bool withBinaryTags = false)
    {
        List<string> hashtags = GetMainHashtagsFromAllRecipes(withBinaryTags);

        return GetAllHashtagsFromCategories(categories).Intersect(hashtags).ToList();
    }

    public string GetHashtagCategory(string hashtag)
    {
        // Returns the key of the first category in dictionary enumeration order that contains the
        // hashtag. Returns string.Empty when no category contains it.
        if (HashtagCategories.Any(categoryData => categoryData.Value.AvailableHashtags.Keys.Contains(hashtag)))
        {
            return HashtagCategories.First(categoryData => categoryData.Value.AvailableHashtags.Keys.Contains(hashtag)).Key;
        }
        return string.Empty;
    }

    public HashtagCategoryData GetCategoryData(string category)
    {
        HashtagCategoryData result = null;

        // Returns null for an unknown category.
        if(HashtagCategories.TryGetValue(category, out result))
        {
            return result;
        }
        return null;
    }

    public int GetTagStrength(float intensity)
    {
        // A negative intensity maps straight to strength 0 without consulting the ranges.
        if (intensity < 0)
            return 0;

        // Clamping to the largest range maximum lets intensities above every range still map to
        // the top range. The key of the first range whose IntensityInRange accepts the value is
        // the strength, and it is 0 (default int) if none accepts it. Example: if the largest
        // maximum is 1, an intensity of 3 is looked up as 1.
        intensity = Mathf.Clamp(intensity, 0, TagsStrengthIntensityRanges.Max(x=> x.Value.Max));

        return TagsStrengthIntensityRanges.FirstOrDefault(x=> x.Value.IntensityInRange(intensity)).Key;
    }

    public Sprite GetStrengthIcon(float intensity)
    {
        // A negative intensity gives no icon, rather than the icon for strength 0.
        if (intensity < 0)
            return null;

        return TagsStrengthIcons[GetTagStrength(intensity)];
    }

    public Color GetStrengthColor(float intensity)
    {        
        // Unlike the icon lookup, a negative intensity is not special-cased here. GetTagStrength
        // returns 0, and the color for strength 0 is used.
        return TagsStrengthColors[GetTagStrength(intensity)];
    }
}
