/*
 * A setup step that sets the clickable and buyable states of the recipe buttons on the recipes
 * screen, passing exceptRecipes to both calls.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI.ScreenUI;
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSBlockNotebookRecipes : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public List<int> exceptRecipes;

        public bool clickable;

        public bool buyable;

        public void Apply()
        {
            // The screen is reached through the parent of the perks screen. Both lookups include
            // inactive objects, so neither screen needs to be open.
            ScreenGUIRecipes recipesScreen = Resources.FindObjectsOfTypeAll<ScreenGUIPerks>().FirstOrDefault().transform.parent.GetComponentInChildren<ScreenGUIRecipes>(true);
            recipesScreen.List.SetButtonsClickable(exceptRecipes, clickable);
            recipesScreen.List.SetButtonsBuyable(exceptRecipes, buyable);
        }
    }
}
