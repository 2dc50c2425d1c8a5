/*
 * Six colors set per rarity; GUIRecipeListItem assigns each letter to different parts for locked
 * and unlocked rows.
 */
using System;
using UnityEngine;

namespace Sushi.GUI.Phone.Gacha
{
    [Serializable]
    public class RecipeColorBlock
    {
        public Color colorA;
        public Color colorB;
        public Color colorC;
        public Color colorD;
        public Color colorE;
        public Color colorF;
    }
}
