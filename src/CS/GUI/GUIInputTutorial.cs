/*
 * Shows one on-screen input prompt: a label plus a main icon, with optional extra icons and labels
 * for actions that have several bindings. SetIcon fills the main slot. When no sprite is given, it
 * falls back to a blank placeholder that has a pressed variant. SetManyIcons fills the extra slots
 * from index 1 of its lists onward. SetIcon deactivates every extra icon, so SetManyIcons must be
 * called after it for the extras to stay visible. SetText writes the label only when the loc ID
 * changes, tracked in currentLocID.
 */
namespace CS.GUI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class GUIInputTutorial : MonoBehaviour
    {
        [SerializeField]
        protected Sprite blankIcon;
        [SerializeField]
        protected Sprite blankIconActive;

        [SerializeField]
        protected AutoLocalizedText label;

        [SerializeField]
        protected Image icon;
        [SerializeField]
        protected Image customIcon;

        [SerializeField]
        protected List<Image> otherIcons;
        [SerializeField]
        protected List<Image> otherCustomIcons;

        [SerializeField]
        protected Text iconLabel;

        [SerializeField]
        protected List<Text> otherLabels;

        /// <summary>
        /// Last loc ID written to the label, so repeated SetText calls with the same ID skip
        /// reassigning label.text.
        /// </summary>
        protected string currentLocID = "";

        /// <summary>
        /// Hide and Show check activeSelf first, so calling them again in the same state does
        /// nothing.
        /// </summary>
        public void Hide()
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        public void Show()
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The action name goes to iconLabel on every call, but label receives the loc ID itself
        /// and only when it differs from the cached one.
        /// </summary>
        public virtual void SetText(string actionName, string labeLocID)
        {
            if (iconLabel != null)
            {
                iconLabel.text = actionName;
            }

            if (label != null)
            {
                if (labeLocID != currentLocID)
                {
                    currentLocID = labeLocID;
                    label.text = labeLocID;
                }
            }
        }

        public void SetIcon(Sprite sprite, bool pressed = false)
        {
            DisableImages(otherIcons);
            DisableImages(otherCustomIcons);

            // A null sprite means the binding has no dedicated art, so the generic icon is shown
            // with the blank sprite, or the active blank sprite when pressed.
            if (sprite == null)
            {
                customIcon?.gameObject.SetActive(false);
                if (icon != null)
                {
                    icon.gameObject.SetActive(true);
                    icon.sprite = pressed ? blankIconActive : blankIcon;
                }
            }
            else
            {
                icon?.gameObject.SetActive(false);
                if (customIcon != null)
                {
                    customIcon.gameObject.SetActive(true);
                    customIcon.sprite = sprite;
                }
            }
        }

        /// <summary>
        /// Entry 0 of both lists belongs to the main slot, so entry i goes to extra slot i-1. With
        /// sprites [a, null, c], otherIcons[0] gets the blank sprite and otherCustomIcons[1] gets
        /// c.
        /// </summary>
        public void SetManyIcons(IReadOnlyList<Sprite> sprites, IReadOnlyList<string> actionNames, bool pressed = false)
        {
            int iconRowsCount = sprites.Count;
            int numberOfIconsAlreadyUsed = 0;
            // numberOfIconsAlreadyUsed always equals i-1, and indexes past the end of a slot list
            // are skipped silently.
            for (int i = 1; i < iconRowsCount; i++, numberOfIconsAlreadyUsed++)
            {
                // When the sprite is null but otherIcons has no slot left, the else branch assigns
                // the null sprite to otherCustomIcons if that list has a slot at this index.
                if (sprites[i] == null && numberOfIconsAlreadyUsed < otherIcons.Count)
                {
                    otherIcons[numberOfIconsAlreadyUsed].sprite = pressed ? blankIconActive : blankIcon;
                    otherIcons[numberOfIconsAlreadyUsed].gameObject.SetActive(true);
                }
                else
                {
                    if (numberOfIconsAlreadyUsed < otherCustomIcons.Count)
                    {
                        otherCustomIcons[numberOfIconsAlreadyUsed].sprite = sprites[i];
                        otherCustomIcons[numberOfIconsAlreadyUsed].gameObject.SetActive(true);
                    }
                }
            }

            int iconLabelsCount = actionNames.Count;
            int numberOfLabelsAlreadyUsed = 0;
            for (int j = 1; j < iconLabelsCount; j++, numberOfLabelsAlreadyUsed++)
            {
                if (numberOfLabelsAlreadyUsed < otherLabels.Count)
                {
                    // A label is shown only where there is no custom sprite: either the sprite is
                    // null or the sprites list is shorter. With actionNames [x, y, z] and sprites
                    // [a, null, c], otherLabels[0] shows y and otherLabels[1] is hidden.
                    otherLabels[numberOfLabelsAlreadyUsed].gameObject.SetActive(j >= sprites.Count || sprites[j] == null);
                    otherLabels[numberOfLabelsAlreadyUsed].text = actionNames[j];
                }
            }
        }

        /// <summary>
        /// Deactivates each image's GameObject so that stale extra icons from a previous prompt do
        /// not remain on screen.
        /// </summary>
        private void DisableImages(List<Image> images)
        {
            foreach (Image image in images)
            {
                image.gameObject.SetActive(false);
            }
        }
    }
}
