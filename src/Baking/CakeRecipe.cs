/*
 * A cake recipe asset pairs recipe components with weights and holds an id, a difficulty and its
 * own hashtags. Doughs, ingredient ids, main hashtags and the image are derived on first access
 * and cached in private fields. The dough list joins each component's doughs in component order.
 * GetAllHashtags relies on that order to map each dough index back to the weight of the component
 * that supplied it. Dough, product and hashtag details come from the Game.Configurations.Baking
 * lookups.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Baking
{
	/// <summary>
	/// A recipe for cake that is impled by a certified cake shop recipe.
	/// </summary>
	[CreateAssetMenu(fileName="CakeRecipe", menuName="CS/Baking/CakeRecipe", order=48)]
	public class CakeRecipe : ScriptableObject, IPhonePinnable
	{
		/// <summary>
		/// Forms both localization keys; ID 7 gives "cakeRecipe_7" and "cakeRecipe_7_desc".
		/// </summary>
		public static string prefix = "cakeRecipe_";

        [SerializeField]
        CakeRecipeDifficulty cakeRecipeDifficulty;

        /// <summary>
        /// Key is the component and Value its weight; list order sets the dough order used for
        /// weighting.
        /// </summary>
        [SerializeField]
        protected List<BakingRecipeComponentWithWeight> recipeComponents = new List<BakingRecipeComponentWithWeight>();

		/// <summary>
		/// The ID to use in item LocalizationKey{ID} and ItemDescLocalizationKey{ID}.
		/// </summary>
		[SerializeField, FormerlySerializedAs("ID")] 
		private int id;

        [SerializeField]
        private List<string> recipeDefinedHashtag = new List<string>();
        
        protected Sprite MyImage;
        
        /// <summary>
        /// Empty caches count as not computed, so an empty result is recomputed on every access.
        /// </summary>
        private List<BakingHashtag> mainHashtags;
        private List<int> ingredients;

        public string DescriptionLocKey { get { return prefix + ID + "_desc"; } }
        public string RecipeName { get { return Localization.Get( prefix + ID); } }

        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// Both lists are rebuilt on each access and share indices: Components[i] pairs with
        /// ComponentsWeights[i].
        /// </summary>
        public IReadOnlyList<BakingRecipeComponent> Components { get { return recipeComponents.Select(elem => elem.Key).ToList(); } }
        public IReadOnlyList<float> ComponentsWeights { get { return recipeComponents.Select(elem => elem.Value).ToList(); } }

        public List<string> RecipeDefinedHashtag { get { return recipeDefinedHashtag; } }

        public CakeRecipeDifficulty CakeRecipeDifficulty { get { return cakeRecipeDifficulty; } private set { cakeRecipeDifficulty = value; } }

        List<int> recipedoughs;

        public IReadOnlyList<int> RecipeDoughs
        {
            get
            {
                // Once filled, the cache is not refreshed if recipeComponents changes later.
                if ( recipedoughs == null || recipedoughs.Count == 0 )
                {
                    recipedoughs = new List<int>();
                    foreach ( BakingRecipeComponent component in Components )
                    {
                        recipedoughs.AddRange( component.data.GetComponentDoughs() );
                    }
                }
                return recipedoughs;
            }
        }
		
        public Sprite image
        {
            get
            {
                if ( MyImage != null )
                    return MyImage;
                
                // The asset name is the id as text, e.g. ID 42 loads "42"; a null result is not
                // cached, so the next access loads again.
                MyImage = Game.AssetBundles.LoadAsset<Sprite>( AssetBundleType.DISHRENDERS, ID.ToString() );
                return MyImage;
            }
        }

        public IReadOnlyList<BakingHashtag> MainHashtags
        {
            get
            {
                if ( mainHashtags == null || mainHashtags.Count == 0 )
                    SetMainHashtagsFromRecipe();
                
                return mainHashtags.AsReadOnly();
            }
        }

        /// <summary>
        /// Duplicates are kept, one run of ingredient ids per dough in RecipeDoughs order.
        /// </summary>
        public List<int> GetIngredientsIds()
        {
            if ( ingredients == null || ingredients.Count == 0 )
            {
                ingredients = new List<int>();

                foreach ( int doughId in RecipeDoughs )
                {
                    DoughDefinition def = Game.Configurations.Baking.DoughDefinitions.FindDoughDefinition( doughId );
                    ingredients.AddRange( def.GetDoughIngredientsIds() );
                }
            }

            return ingredients;
        }

        /// <summary>
        /// Gets the distinct ingredient ids. Does not contain duplicates.
        /// </summary>
        /// <returns>The distinct ingredient ids.</returns>
		public List<int> GetDistinctIngredientsIDs()
		{
			return GetIngredientsIds().Distinct().ToList();
		}

		public List<string> GetAllHashtagsFromRecipe()
		{
			// Collects product hashtags from each distinct ingredient, keeps only the tag strings
			// and removes repeats.
			return GetDistinctIngredientsIDs().SelectMany(id => Game.Configurations.Baking.Products.FindProductHashtags(id)).Select(x => x.Hashtag).Distinct().ToList();
		}

        /// <summary>
        /// Sums each hashtag's weighted value across all doughs in the recipe.
        /// </summary>
        private Dictionary<string, float> GetAllHashtags()
        {
            Dictionary<string, float> hashtags = new Dictionary<string, float>();
            for ( int i=0; i < RecipeDoughs.Count; i++)
            {
                DoughDefinition def = Game.Configurations.Baking.DoughDefinitions.FindDoughDefinition( RecipeDoughs[ i ] );
                if ( def != null )
                {
                    // The weight is that of the component that supplies the dough; it defaults
                    // to 1 if no supplying component is found.
                    float weight = 1;

                    // doughEnd is the running dough count. With component A supplying 2 doughs at
                    // weight 0.5 and B supplying 3 at weight 2, dough i=3 passes A (end 2) and
                    // stops at B (end 5), so it takes weight 2.
                    int doughEnd = 0;
                    for ( int c = 0; c < recipeComponents.Count; c++ )
                    {
                        doughEnd += recipeComponents[ c ].Key.data.GetComponentDoughs().Count();
                        if ( i < doughEnd )
                        {
                            weight = recipeComponents[ c ].Value;
                            break;
                        }
                    }

                    foreach ( KeyValuePair<string, float> hash in def.GetDoughHashtags( weight ) )
                    {
                        if ( !hashtags.ContainsKey( hash.Key ) )
                            hashtags.Add( hash.Key, 0 );

                        // Values for a hashtag that appears in several doughs add up under one
                        // key.
                        hashtags[ hash.Key ] += hash.Value;
                    }
                }
            }
            return hashtags;
        }

        private void SetMainHashtagsFromRecipe()
        {
            // Top hashtags are picked from the summed totals, and each pair is wrapped in a
            // BakingHashtag.
            mainHashtags = BakingHashtag.CalculateTopHashtags( GetAllHashtags() ).Select( hash => new BakingHashtag( hash.Key, hash.Value ) ).ToList();
        }
	}

    [System.Serializable]
    public class BakingRecipeComponentWithWeight : LanleTix.SerializablePair<BakingRecipeComponent, float>
    {
        public BakingRecipeComponentWithWeight() { }
        /// <summary>
        /// Sets the key and value fields that CakeRecipe later reads back as Key and Value.
        /// </summary>
        public BakingRecipeComponentWithWeight( BakingRecipeComponent component, float weight)
        {
            this.key = component;
            this.value = weight;
        }
    }
}
