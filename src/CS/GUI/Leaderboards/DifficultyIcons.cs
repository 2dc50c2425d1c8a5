/*
 * Serializable pairing of a recipe difficulty with the Sprite icon used for it.
 */
using Recipes;
using UnityEngine;

namespace CS.GUI.Leaderboards {
    [System.Serializable]
    public struct DifficultyIcons
    {
        public RecipeDifficulty Difficulty;
        public Sprite Icon;
    }
}
