/*
 * Shows a fame level as a row of star images, taking every Image under this object, its own
 * included, as stars in hierarchy order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace CS.GUI
{
    public class GUIFameLevel : MonoBehaviour
    {
        [SerializeField] private Sprite emptyStarIcon;
        [SerializeField] private Sprite fullStarIcon;
        private List<Image> stars = new List<Image>();
        private bool initialized = false;

        private void Awake()
        {
            Init();   
        }

        private void Init()
        {
            if (initialized)
            {
                return;
            }

            initialized = true;
            stars = GetComponentsInChildren<Image>().ToList();
        }

        public void SetFameLevel(int level)
        {
            // With five stars and level 3, stars 0–2 get the full sprite and stars 3–4 the empty
            // one; a level above the star count fills them all.
            for (int i = 0; i < level && i < stars.Count; i++)
            {
                stars[i].sprite = fullStarIcon;
            }
            for (int i = level; i < stars.Count; i++)
            {
                stars[i].sprite = emptyStarIcon;
            }
        }
    }
}
