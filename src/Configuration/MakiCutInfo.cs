/*
 * Serializable per-roll maki cut settings. The cut node's OnValidate calls this class's OnValidate
 * on every entry, which raises a cut-product count below two to exactly two.
 */
using Sushi;
using System;
using UnityEngine;

namespace Configuration
{
    [Serializable]
    public class MakiCutInfo {
        [SerializeField] int numberIngredientsInRoll;
        public int NumberIngredientsInRoll => numberIngredientsInRoll;

        [SerializeField] int numberCutProducts;
        public int NumberCutProducts => numberCutProducts;

        [Tooltip("In meters. Roll length divided by number of cuts.")]
        [SerializeField] float recommendedCutSize;
        public float RecommendedCutSize => recommendedCutSize;
        
        public void OnValidate() {
            // Any value of 0, 1 or a negative number becomes 2. This is only a Debug.Log, not an
            // error, so editing goes on with the corrected value.
            if(numberCutProducts < 2) {
                Debug.Log("cannot have number of products < 2");
                numberCutProducts = 2;
            }
        }
    }
}
