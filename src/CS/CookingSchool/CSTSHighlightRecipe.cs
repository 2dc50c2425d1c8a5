/*
 * Finds the recipes screen through the first ScreenGUIPerks object's parent and asks its list to
 * switch the highlight on one recipe, optionally including its buy button.
 */
namespace CS.CookingSchool
{
    using System.Linq;
    using CS.GUI.ScreenUI;
    using UnityEngine;
    
    public class CSTSHighlightRecipe : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        public int recipeID;
        public bool highlightBuyButton;
        public bool on;
        public bool atFinale;
        
        public bool AtFinale => atFinale;

        public void Apply()
        {
            // FindObjectsOfTypeAll and GetComponentInChildren(true) both include inactive objects,
            // so the screen is found even while hidden.
            var screenGUIRecipes = Resources.FindObjectsOfTypeAll<ScreenGUIPerks>().FirstOrDefault().transform.parent.
                GetComponentInChildren<ScreenGUIRecipes>(true);
            screenGUIRecipes.List.HighlightRecipe(recipeID, on, highlightBuyButton);
        }
    }
}
