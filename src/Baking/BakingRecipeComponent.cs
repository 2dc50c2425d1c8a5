/*
 * A recipe component is a ScriptableObject keyed by a serialized id and carries dough component
 * data. Its localized name is looked up under prefix plus ID.
 */
using UnityEngine;

namespace Baking
{
    /// <summary>
    /// A baking recipe component that is impled by a certified cake shop recipe.
    /// </summary>
    [System.Serializable]
    [CreateAssetMenu( fileName = "BakingRecipeComponent", menuName = "CS/Baking/BakingRecipeComponent", order = 49 )]
    public class BakingRecipeComponent : ScriptableObject
    {
        public static string prefix = "bakingRecipeComponent_";

        public string ComponentName { get { return Localization.Get(ComponentLocID); } }
        /// <summary>
        /// Virtual so subclasses can supply another key; ID 5 gives "bakingRecipeComponent_5".
        /// </summary>
        public virtual string ComponentLocID { get { return prefix + ID; } }

        [SerializeField]
        protected int _id;

        public int ID
        {
            get
            {
                return _id;
            }
            protected set
            {
                _id = value;
            }
        }

        /// <summary>
        /// CakeRecipe reads GetComponentDoughs from this data to build its dough list.
        /// </summary>
        public RecipesComponentData.BakingDoughComponentData data = new RecipesComponentData.BakingDoughComponentData();
    }
}
