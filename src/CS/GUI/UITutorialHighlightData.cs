/*
 * Serializable highlight request types. Each exposes its serialized settings read-only, and
 * highlight components pick requests by type and compare these values with their own targets.
 */
using System;
using UnityEngine;
using Baking.GUI.PhoneUI;
using Pizza.GUI;

namespace CS.GUI
{
    [Serializable]
    public class UITutorialHighlightData
    {
        // This is just the base class for highlight data to extend.
    }

    [Serializable]
    public class UITutorialStandardHighlightData : UITutorialHighlightData
    {
        /// <summary>
        /// Compared with the id set on a UITutorialStandardHighlight.
        /// </summary>
        public string ID
        {
            get { return id; }
        }

        [SerializeField]
        private string id;
    }

    [Serializable]
    public class UIPizzaTutorialRecipeHighlightData : UITutorialHighlightData
    {
        /// <summary>
        /// With both the dough and the sauce flags false, no recipe entry matches the request.
        /// </summary>
        public bool AllowDoughRecipe
        {
            get { return allowDoughRecipe; }
        }

        public bool AllowSauceRecipe
        {
            get { return allowSauceRecipe; }
        }

        public int RecipeID
        {
            get { return recipeID; }
        }

        [SerializeField]
        private bool allowDoughRecipe;

        [SerializeField]
        private bool allowSauceRecipe;

        [SerializeField]
        private int recipeID;
    }

    [Serializable]
    public class UIPizzaTutorialMobileAppButtonHighlightData : UITutorialHighlightData
    {
        /// <summary>
        /// Compared with the app data of the target button's parent app.
        /// </summary>
        public MobileAppData TargetAppData
        {
            get { return targetAppData; }
        }

        [SerializeField]
        private MobileAppData targetAppData;
    }

    [Serializable]
    public class UIPizzaTutorialPerkRewardHighlightData : UITutorialHighlightData
    {
        /// <summary>
        /// Compared with the Id of a reward selection perk.
        /// </summary>
        public int TargetPerkID
        {
            get { return targetPerkID; }
        }

        [SerializeField]
        private int targetPerkID;
    }
}
