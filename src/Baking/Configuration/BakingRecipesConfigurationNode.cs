/*
 * A configuration asset listing a content ID, the asset bundle holding its CakeRecipe assets and
 * per-recipe material data. For each recipe and cake ID, BakingRecipeConfigurationData picks one
 * RecipePredefinedMaterialData entry. It takes the entry that lists the cake, or else a catch-all
 * entry with no cake IDs. That entry's material and mesh UVs are loaded by name from the
 * PREDEFINEDMATERIALMESH bundle. OnValidate keeps each entry's localized label up to date in the
 * editor.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Baking.Configuration
{
    [CreateAssetMenu(fileName = "BakingRecipesConfigurationNode", menuName = "Configuration/Baking/Recipes Configuration Node")]
    public class BakingRecipesConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private string contentID;
        [SerializeField]
        private string recipesAssetBundleName;
        [SerializeField]
        private List<BakingRecipeConfigurationData> recipesData;

        public string ContentID => contentID;
        public string RecipesAssetBundleName => recipesAssetBundleName;
        public List<BakingRecipeConfigurationData> RecipesData => recipesData;

        /// <summary>
        /// Unity calls this in the editor when the asset's values change, which refreshes every
        /// entry's label.
        /// </summary>
        protected virtual void OnValidate()
        {
            recipesData.ForEach(element => element.UpdateNiceName());
        }
    }

    [System.Serializable]
    public class BakingRecipeConfigurationData
    {
        /// <summary>
        /// Localized display label for the entry, rebuilt by UpdateNiceName.
        /// </summary>
        [HideInInspector]
        public string niceName;

        [SerializeField]
        private int recipeID;
        public int RecipeID => recipeID;
        
        [SerializeField]
        private List<RecipePredefinedMaterialData> recipePredefinedMaterialData;

        public void UpdateNiceName()
        {
            // A missing localization leaves the label empty instead of null.
            niceName = Localization.Get(CakeRecipe.prefix + recipeID) ?? "";
        }

        /// <summary>
        /// For example, with entries A listing cake 3 and B listing no cakes, cake 3 gets A and
        /// cake 7 gets B. Without a catch-all entry, cake 7 would get null.
        /// </summary>
        private RecipePredefinedMaterialData GetRecipePredefinedMaterialData(int cakeID)
        {
            RecipePredefinedMaterialData matData = recipePredefinedMaterialData.Find(data => data.ContainsID(cakeID));
            if (matData == null)
            {
                matData = recipePredefinedMaterialData.Find(data => data.CorrespondingCakesIds.Length == 0);
            }
            return matData;
        }

        public Material GetDedicatedCakeMaterial(int cakeID)
        {
            RecipePredefinedMaterialData matData = GetRecipePredefinedMaterialData(cakeID);
            if (matData == null)
            {
                return null;
            }
            return matData.PredefinedMaterial;
        }

        /// <summary>
        /// UVs are returned only when a specific entry lists this cake. The catch-all entry, a
        /// missing mesh name match or a missing mesh asset all yield null.
        /// </summary>
        public Vector2[] GetDedicatedCakeMeshUVs(int cakeID)
        {
            RecipePredefinedMaterialData matData = GetRecipePredefinedMaterialData(cakeID);
            if (matData != null && matData.CorrespondingCakesIds.Length != 0)
            {
                PredefinedCakeMesh cakeMesh = matData.CorrespondingCakesIds.FirstOrDefault(elem => elem.CakeID == cakeID);
                if (cakeMesh != null)
                {
                    Mesh mesh = Game.AssetBundles.LoadAsset<Mesh>(AssetBundleType.PREDEFINEDMATERIALMESH, cakeMesh.PredefinedMeshName);
                    if (mesh != null)
                    {
                        return mesh.uv;
                    }
                }
            }
            return null;
        }
    }

    [System.Serializable]
    public class RecipePredefinedMaterialData
    {
        /// <summary>
        /// Loads the material from the bundle each time the property is read. The result is not
        /// cached.
        /// </summary>
        public Material PredefinedMaterial => Game.AssetBundles.LoadAsset<Material>(AssetBundleType.PREDEFINEDMATERIALMESH, materialName);
        /// <summary>
        /// Replaces a null array with an empty one, so callers can check Length safely.
        /// </summary>
        public PredefinedCakeMesh[] CorrespondingCakesIds
        {
            get
            {
                if (correspondingCakesIds == null)
                {
                    correspondingCakesIds = new PredefinedCakeMesh[0];
                }
                return correspondingCakesIds;
            }
        }
        public bool ContainsID(int id)
        {
            return correspondingCakesIds.Any(elem => elem.CakeID == id);
        }
        [SerializeField]
        private string materialName;
        [SerializeField]
        private PredefinedCakeMesh[] correspondingCakesIds = new PredefinedCakeMesh[0];
    }

    /// <summary>
    /// Pairs a cake ID with the name of the mesh asset whose UVs it uses.
    /// </summary>
    [System.Serializable]
    public class PredefinedCakeMesh
    {
        public int CakeID => cakeID;
        public string PredefinedMeshName => predefinedMeshName;
        [SerializeField]
        private int cakeID;
        [SerializeField]
        private string predefinedMeshName;
    }
}
