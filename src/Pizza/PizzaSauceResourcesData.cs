/*
 * Serializable resource description for one sauce recipe, selected by recipeID. It names an asset
 * bundle path and the material names for the sauce in the ladle and for four stages on the pizza.
 * It also names a separate bundle path and name for the bemar interior. The three transition
 * ratios between stages are limited to 0–200 in the inspector.
 */
using System;
using UnityEngine;

namespace Pizza
{
    [Serializable]
    public class PizzaSauceResourcesData
    {
        /// <summary>
        /// RecipeID links this entry to a recipe, and assetBundlePath is the bundle the ladle and
        /// pizza materials are named within.
        /// </summary>
        [Header("Main")]
        [Tooltip("Recipe ID")]
        [SerializeField] private int recipeID;
        [Tooltip("Asset Bundle Path")]
        [SerializeField] private string assetBundlePath;

        /// <summary>
        /// This is a single material name for sauce shown in the ladle. It has no per-stage
        /// variants.
        /// </summary>
        [Header("Sauce material - ladle")]
        [Tooltip("Asset Bundle Material For Sauce In Ladle Name")]
        [SerializeField] private string assetBundleMaterialForSauceInLadleName;
        
        /// <summary>
        /// Four material names, one per stage, correspond to the three transition ratios between
        /// adjacent stages.
        /// </summary>
        [Header("Sauce material - pizza")]
        [SerializeField] private string assetBundleMaterialStageOne;
        [SerializeField] private string assetBundleMaterialStageTwo;
        [SerializeField] private string assetBundleMaterialStageThree;
        [SerializeField] private string assetBundleMaterialStageFour;
        /// <summary>
        /// Range limits only the inspector slider. The public setters below can assign any value.
        /// </summary>
        [Range(0, 200)] [SerializeField] private float stageOneTwoTransitionRatio;
        [Range(0, 200)] [SerializeField] private float stageTwoThreeTransitionRatio;
        [Range(0,200)] [SerializeField] private float stageThreeFourTransitionRatio;

        /// <summary>
        /// The bemar interior has its own bundle path, separate from assetBundlePath.
        /// </summary>
        [Header("Sauce - bemar inside")]
        [Tooltip("Asset Bundle Bemar Inside Path")]
        [SerializeField] private string assetBundleBemarInsidePath;
        [Tooltip("Asset Bundle Bemar Inside Name")]
        [SerializeField] private string assetBundleBemarInsideName;

        public int RecipeID   {   get     {   return recipeID;    }   }
        public string AssetBundlePath   {   get     {   return assetBundlePath; }   }
        public string AssetBundleMaterialStageOne {get { return assetBundleMaterialStageOne; }}
        public string AssetBundleMaterialStageTwo {get { return assetBundleMaterialStageTwo; }}
        public string AssetBundleMaterialStageThree {get { return assetBundleMaterialStageThree; }}
        public string AssetBundleMaterialStageFour {get { return assetBundleMaterialStageFour; }}
        /// <summary>
        /// Unlike every other field, the three ratios have public setters, so code can retune stage
        /// transitions at runtime.
        /// </summary>
        public float StageOneTwoTransitionRatio   {   get { return stageOneTwoTransitionRatio; }  set { stageOneTwoTransitionRatio = value; }}
        public float StageTwoThreeTransitionRatio { get { return stageTwoThreeTransitionRatio; } set { stageTwoThreeTransitionRatio = value; } }
        public float StageThreeFourTransitionRatio {get { return stageThreeFourTransitionRatio; } set { stageThreeFourTransitionRatio = value; }}
        public string AssetBundleBemarInsidePath    {get    {   return assetBundleBemarInsidePath;  }   }
        public string AssetBundleBemarInsideName    {get    {   return assetBundleBemarInsideName;  }   }
        public string AssetBundleMaterialForSauceInLadleName    {get    {   return assetBundleMaterialForSauceInLadleName;  }   }
    }
}
