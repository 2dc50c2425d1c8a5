/*
 * Shows a difficulty icon picked from one of two sprite arrays.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
    public class GUIDifficultyLevel : MonoBehaviour
    {
        [SerializeField] private Sprite[] normalSprites;
        [SerializeField] private Sprite[] highlightedSprites;
        [SerializeField] private Image image;
        
        public void SetDifficulty(int value, bool highlighted = false)
        {
            // value is 1-based: difficulty 1 uses index 0, so value must lie between 1 and the
            // array length.
            if (highlighted)
            {
                image.sprite = highlightedSprites[value - 1];
                return;
            }
            image.sprite = normalSprites[value - 1];
        }
    }
}
