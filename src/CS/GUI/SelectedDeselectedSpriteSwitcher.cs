/*
 * Switches an Image between a selected and a deselected sprite and toggles two lists of objects to
 * match. Select and Deselect act only on a real state change, which the isSelected flag tracks.
 * SetSelected adds two gates: an optional object that must be active in the hierarchy, and a
 * locked flag that freezes the current state. A missing sprite hides the image instead of showing
 * a stale one.
 */
using CS.GUI.ScreenUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    [RequireComponent(typeof(Image))]
    public class SelectedDeselectedSpriteSwitcher : MonoBehaviour
    {
        public Sprite deselectedSprite;
        public Sprite selectedSprite;

        [SerializeField]
        private bool locked = false;
        [SerializeField]
        private List<GameObject> ObjectsActiveAtSelect;
        [SerializeField]
        private List<GameObject> ObjectsActiveAtDeselect;
        [SerializeField]
        private GameObject MustBeActiveToBeSelected;
        [SerializeField]
        private ScreenGUIRecipesList.RecipesViewTypes viewType;

        private Image targetImage;
        private bool isSelected;

        public ScreenGUIRecipesList.RecipesViewTypes ViewType { get { return viewType; } }

        private void Awake()
        {
            GetImage();
            // Forced to true so that Deselect does not return early and the deselected look is
            // applied at startup.
            isSelected = true;

            Deselect();
        }
        public void SetSelected(bool selected)
        {
            // Unity's bool conversion skips the gate when no object is assigned; otherwise
            // selection also needs that object active in the hierarchy.
            if ((bool)MustBeActiveToBeSelected)
            {
                selected = selected && MustBeActiveToBeSelected.activeInHierarchy;
            }

            // While locked, calls leave the current state untouched.
            if (locked)
            {
                return;
            }

            if (selected) Select();
            else Deselect();
        }
        public void Select()
        {
            // A repeated Select is a no-op, so objects are not toggled again.
            if (isSelected)
                return;

            isSelected = true;

            ApplySprite();
            SwitchAdditionalObjects(true);
        }
        /// <summary>
        /// Shows the selected sprite whatever isSelected holds; the image is looked up lazily in
        /// case Awake has not run yet.
        /// </summary>
        public void ApplySprite()
        {
            if (!targetImage)
                GetImage();

            if (selectedSprite)
            {
                targetImage.enabled = true;
                targetImage.sprite = selectedSprite;
            }
            else
            {
                targetImage.enabled = false;
            }
        }
        public void Deselect()
        {
            if (!isSelected)
                return;

            isSelected = false;

            // The image is fetched lazily here as well, for calls made before Awake.
            if (!targetImage)
                GetImage();

            if (deselectedSprite)
            {
                targetImage.enabled = true;
                targetImage.sprite = deselectedSprite;
            }
            else
            {
                targetImage.enabled = false;
            }

            SwitchAdditionalObjects(false);
        }
        private void GetImage()
        {
            targetImage = GetComponent<Image>();
        }
        /// <summary>
        /// Objects in the first list are active only while selected, and those in the second only
        /// while deselected.
        /// </summary>
        private void SwitchAdditionalObjects(bool selected)
        {
            foreach (GameObject obj in ObjectsActiveAtSelect)
            {
                obj.SetActive(selected);
            }

            foreach (GameObject obj in ObjectsActiveAtDeselect)
            {
                obj.SetActive(!selected);
            }
        }
    }
}
