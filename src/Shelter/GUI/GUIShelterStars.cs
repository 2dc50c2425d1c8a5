/*
 * Shows a star rating by switching the image to the sprite configured for the given star count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
    public class GUIShelterStars : MonoBehaviour
    {
        [System.Serializable]
        private class StarSetup
        {
            public int starsCount = 0;
            public Sprite sprite = null;
        }

        [UnityEngine.SerializeField]
        private Image image = default;

        [UnityEngine.SerializeField]
        private List<StarSetup> setups = default;

        public void SetCount(int count)
        {
            // The first setup with a matching starsCount wins. If none match, an error is logged
            // and the current sprite stays; for example, a count of 4 with setups only for 0 to 3.
            for (int i = 0; i < setups.Count; i++)
            {
                if (setups[i].starsCount == count)
                {
                    image.sprite = setups[i].sprite;
                    return;
                }
            }

            Debug.LogError($"Sprite not properly setup for stars count: {count}", this);
        }
    }
}
