/*
 * Recipe debug tab, offered whenever RecipesManager.Me exists and shared by the career and shelter
 * options. Its helpers draw a star-score picker and a bar view of the day's scheduled and current
 * recipes. The bar view also has buttons that end a current recipe with the picked score. A static
 * wrapper renders a recipe list as clickable localized buttons. The customStars value chosen in
 * DrawAutoEnd is the score that EndRecipe receives in DrawActiveRecipes.
 */
using System;
using System.Collections.Generic;
using Shelter;
using UnityEngine;
using WI;

namespace DebugOptions
{
    public class BaseRecipeManagerDebug : IDependableDebugDrawer
    {
        private string upgradeID;
        private bool autoEndWithXStars;
        /// <summary>
        /// Star score passed to EndRecipe; it stays 0 until a score button is pressed.
        /// </summary>
        private int customStars;
        private Vector2 lockedRecipesPos;
        private Vector2 unlockedRecipesPos;
        private Vector2 availableRecipesPos;

        private bool lockedRecipesFoldout;
        private bool unlockedRecipesFoldout;
        private bool availableRecipesFoldout;
        
        public bool CanDraw => RecipesManager.Me != null;
        public string DebugName => "RecipeDebug";
        
        public void DrawContent()
        {
        }

        private void DrawAutoEnd()
        {
            autoEndWithXStars = GUILayout.Toggle(autoEndWithXStars, "AUTO END WITH CUSTOM STARS (SCORE 0-10):");
            GUILayout.BeginHorizontal();
            // Eleven buttons, one for each score from 0 to 10, matching the toggle label.
            for (int i = 0; i < 11; i++)
            {
                if (GUILayout.Button(i.ToString(), GUILayout.Width(50)))
                {
                    customStars = i;
                }
            }
            GUILayout.EndHorizontal();
        }

        private void DrawActiveRecipes()
        {
            if (RecipesManager.Me.forThisDayRecipes.Count > 0)
            {
                for (int i = 0; i < RecipesManager.Me.forThisDayRecipes.Count; i++)
                {
                    // Cyan marks a scheduled recipe that is also in ForThisDayRecipesAdditional;
                    // yellow marks the rest.
                    if (RecipesManager.Me.ForThisDayRecipesAdditional.Contains(RecipesManager.Me.forThisDayRecipes[i]))
                    {
                        GUI.color = Color.cyan;
                    }
                    else
                    {
                        GUI.color = Color.yellow;
                    }
                    GUILayout.BeginHorizontal();
                    // The indent is the recipe's time minus ServeTime and the label width is its
                    // RemainingTime, so each row is a bar on a timeline. For example, time 120
                    // with ServeTime 100 starts 20 pixels in.
                    GUILayout.Space(RecipesManager.Me.forThisDayRecipes[i].time - RecipesManager.Me.ServeTime);
                    GUILayout.Label(RecipesManager.Me.forThisDayRecipes[i].recipe.ID + "_" + RecipesManager.Me.forThisDayRecipes[i].time + "_", GUILayout.Width(RecipesManager.Me.forThisDayRecipes[i].recipe.RemainingTime), GUILayout.Height(23));
                    GUILayout.EndHorizontal();
                }
                GUI.color = Color.white;
            }

            if (RecipesManager.Me.currentRecipes.Count > 0)
            {
                for (int i = 0; i < RecipesManager.Me.currentRecipes.Count; i++)
                {
                    GUILayout.BeginHorizontal();
                    if (RecipesManager.Me.currentRecipes[i].RemainingTime < 0)
                    {
                        GUI.color = Color.red;
                    }
                    else
                    {
                        GUI.color = Color.green;
                    }
                    // The width adds recipeBackupTime to RemainingTime, so an overdue recipe
                    // (drawn red) still gets a bar: backup 30 and remaining -10 give width 20.
                    // PlayerStats.Me must be set here, because CanDraw checks only
                    // RecipesManager.Me.
                    GUILayout.Label(RecipesManager.Me.currentRecipes[i].ID + "_", GUILayout.Width(PlayerStats.Me.recipeBackupTime + RecipesManager.Me.currentRecipes[i].RemainingTime), GUILayout.Height(23));
                    GUILayout.EndHorizontal();
                }
                GUI.color = Color.white;
            }
           
            if (RecipesManager.Me.currentRecipes.Count > 0)
            {
                GUILayout.Label("End recipe: ");
                GUILayout.BeginHorizontal();
                // Walks from last to first, so if ending a recipe removes it from currentRecipes,
                // the indices still to be visited stay valid.
                for (int i = RecipesManager.Me.currentRecipes.Count - 1; i >= 0; i--)
                {
                    if (GUILayout.Button(RecipesManager.Me.currentRecipes[i].ID.ToString(), GUILayout.Width(50)))
                    {
                        // The sold-dish achievement count is updated only in the Shelter and
                        // ShelterSandbox states, and before the recipe is ended.
                        if (LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Shelter) ||
                            LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.ShelterSandbox))
                        {
                            Game.CurrentShelterGameService.AchievementsService.UpdateSoldDishesCount(RecipesManager.Me.currentRecipes[i].ID);
                        }
                        RecipesManager.Me.EndRecipe(RecipesManager.Me.currentRecipes[i], false, null, customStars).Process();
                    }
                }

                GUILayout.EndHorizontal();
            }
        }

        private void DrawStartRecipeOption()
        {
            
        }

        /// <summary>
        /// Labels each recipe with its localized recipe_{ID} text and hands the layout to
        /// DebugOptionUtils. currentRectPos is passed by ref, so any position written back lands in
        /// the caller's field and persists across GUI calls.
        /// </summary>
        public static void DrawRecipeCollectionWithAction(ref Vector2 currentRectPos, Action<Recipe> recipeClicked,
            List<Recipe> recipes, string label = "", int buttonsPerRow = 5, int height = 300)
        {
            DebugOptionUtils.DrawCollectionWithAction(ref currentRectPos, recipes, recipe => Localization.Get($"recipe_{recipe.ID}"), recipeClicked, label, 
                buttonsPerRow, height);
        }
    }
}
