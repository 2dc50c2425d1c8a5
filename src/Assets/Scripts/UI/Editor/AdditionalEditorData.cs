/*
 * Provides editor-side lookup data: a lazily loaded asset instance, a table from integer keys to
 * the recipe action types allowed for each key, two further fixed action lists, and a helper that
 * finds a product group by id in the game configuration. These parts are independent of each
 * other; only Asset reads from the Resources folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace Assets.Scripts.UI.Editor
{
    [CreateAssetMenu(fileName = "Additional Editor Consts", menuName = "CS/Additional Editor Data", order = 97)]
    public class AdditionalEditorData : ScriptableObject
    {
        private static AdditionalEditorData asset;
        public static AdditionalEditorData Asset
        {
            get
            {
                // The name passed to Resources.Load matches the fileName in CreateAssetMenu, so
                // the asset must sit in a Resources folder under that name; if it is not found the
                // field stays null and the load is tried again on the next get.
                if (asset == null)
                {
                    asset = Resources.Load<AdditionalEditorData>("Additional Editor Consts");
                }
                return asset;
            }
        }

        public List<Container> ActionTargets;

        public static GameLogicMode GameLogicMode;

        /// <summary>
        /// Built with a collection initializer, which calls Add, so a repeated key would throw when
        /// the class is first used; the order of entries has no effect on lookups.
        /// </summary>
        public static Dictionary<int, List<Type>> ContainersSubactions = new Dictionary<int, List<Type>>()
        {
            {0,  new List<Type>(new Type[] { typeof(RecipesComponentData.FryAction), typeof(RecipesComponentData.BoilAction)}) },
            {1,  new List<Type>(new Type[] { typeof(RecipesComponentData.FryAction), typeof(RecipesComponentData.ServeAction)}) },
                {3,  new List<Type>(new Type[] { typeof(RecipesComponentData.GrillAction) }) },
            {11, new List<Type>(new Type[] { typeof(RecipesComponentData.BakeAction) }) },
            {13, new List<Type>(new Type[] { typeof(RecipesComponentData.BlendAction), typeof(RecipesComponentData.ServeAction)}) },
            {14, new List<Type>(new Type[] { typeof(RecipesComponentData.DeepFryAction), typeof(RecipesComponentData.ServeAction)}) },
            {16, new List<Type>(new Type[] { typeof(RecipesComponentData.FryAction), typeof(RecipesComponentData.ServeAction)}) },
            {32, new List<Type>(new Type[] { typeof(RecipesComponentData.FryAction)}) },
            {100, new List<Type>(new Type[] { typeof(RecipesComponentData.ServeAction), typeof(RecipesComponentData.SeasonAction), typeof(RecipesComponentData.DrizzleAction)}) },
            {102, new List<Type>(new Type[] { typeof(RecipesComponentData.ServeAction), typeof(RecipesComponentData.SeasonAction), typeof(RecipesComponentData.DrizzleAction), typeof(RecipesComponentData.BlendAction)}) },
            {104, new List<Type>(new Type[] { typeof(RecipesComponentData.ServeAction), typeof(RecipesComponentData.SeasonAction), typeof(RecipesComponentData.DrizzleAction) }) },
            {106, new List<Type>(new Type[] { typeof(RecipesComponentData.ServeAction), typeof(RecipesComponentData.SeasonAction), typeof(RecipesComponentData.DrizzleAction), typeof(RecipesComponentData.BlendAction)}) },
            {108, new List<Type>(new Type[] { typeof(RecipesComponentData.ServeAction), typeof(RecipesComponentData.SeasonAction), typeof(RecipesComponentData.DrizzleAction) }) },

            {40, new List<Type>(new Type[] { typeof(RecipesComponentData.KneadAction)}) },
            {27,  new List<Type>(new Type[] { typeof(RecipesComponentData.ServeAction)}) }
        };
        public static List<Type> TakeSubactions = new List<Type>(new Type[] { typeof(RecipesComponentData.SeasonAction), typeof(RecipesComponentData.DrizzleAction), typeof(RecipesComponentData.FryAction), typeof(RecipesComponentData.GrillAction)});
        public static List<Type> SkewerSubactions = new List<Type>(new Type[] { typeof(RecipesComponentData.GrillAction)});

        /// <summary>
        /// Scans the configured products in order and returns the first whose id matches, or the
        /// default value if none does; with duplicate ids the earlier entry wins.
        /// </summary>
        public static ProductGroup GetProductGroup(int id)
        {
            return Game.Configurations.Common.Products.AllProducts.FirstOrDefault(x => x.id == id);
        }
    }
}
