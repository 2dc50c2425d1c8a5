/*
 * A serializable, read-only record that links a recipe id to an asset bundle path, the name of the
 * bemar-inside asset in that bundle, and a bemar fill type.
 */
using System;
using UnityEngine;

namespace Sushi {
    [Serializable]
    public class SushiBemarFillResourcesData {
        [SerializeField] private int recipeID;
        [SerializeField] private string assetBundlePath;
        [SerializeField] private string assetBundleBemarInsideName;
        [SerializeField] private Pizza.BemarFillType fillType;

        public int RecipeId => recipeID;

        public string AssetBundlePath => assetBundlePath;

        public string AssetBundleBemarInsideName => assetBundleBemarInsideName;

        public Pizza.BemarFillType FillType => fillType;
    }
}
