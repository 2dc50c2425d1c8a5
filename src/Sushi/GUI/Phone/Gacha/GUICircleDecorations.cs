/*
 * Shows a level through decorations: level 1 or more turns on the lights, level 2 or more turns on
 * the stars, and above 2 the stars use the super color instead of the normal one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Phone.Gacha
{
    [System.Serializable]
    public class GUICircleDecorations
    {
        [SerializeField]
        private Color normalStarsColor = Color.white;
        [SerializeField]
        private Color superStarsColor = Color.white;
        [SerializeField]
        private GameObject lightsParent;
        [SerializeField]
        private GameObject starsParent;

        /// <summary>
        /// Filled on the first SetLevel call from the star parent's child images, then reused.
        /// </summary>
        private Image[] stars;

        public void SetLevel(int value)
        {
            if(stars == null)
            {
                stars = starsParent.GetComponentsInChildren<Image>();
            }

            foreach(var star in stars)
            {
                star.color = value > 2 ? superStarsColor : normalStarsColor;
            }

            lightsParent.SetActive(value > 0);
            starsParent.SetActive(value > 1);
        }
    }
}
