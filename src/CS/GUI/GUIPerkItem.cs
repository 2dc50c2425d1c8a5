/*
 * Displays one perk entry with icon, name and description, filled either from a BasicPerk or from
 * a raw sprite and label strings. The owner supplies a click callback through SetClickAction and
 * drives selection sprites through SetSelected. Click forwards to that callback, and
 * SetInteractable toggles the Button found on the same object.
 */
namespace CS.GUI
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// show perk icon, name, description and make it clickable
    /// </summary>
    public class GUIPerkItem : MonoBehaviour, ISelectHandler
    {
        [SerializeField]
        private SelectedDeselectedSpriteSwitcher spriteSwitcher;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI nameLabel;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI descriptionLabel;
        [SerializeField]
        private GameObject goRecommendedMark;
        [SerializeField]
        private RectTransform rtTop;
        [SerializeField]
        private RectTransform rtBottom;

        /// <summary>
        /// Null until SetClickAction is called; until then Click does nothing.
        /// </summary>
        private Action<GUIPerkItem> onClick = null;
		
        private Button myButton = null;

        public RectTransform RTTop { get => rtTop; }
        public RectTransform RTBottom { get => rtBottom;  }
        public Button MyButton
        {
            get
            {
                // Looked up on first use and cached; the lookup repeats while no Button is found.
                if (myButton == null)
                {
                    myButton = GetComponent<Button>();
                }
                return myButton;
            }
        }
        public BasicPerk Perk { get; private set; }

        public void SetData(BasicPerk perk)
        {
            this.Perk = perk;
            this.icon.sprite = perk.Icon;
            // The label receives the localization key itself.
            this.nameLabel.text = perk.LocalizationKey;
            this.descriptionLabel.text = perk.GetDescription();
            if (this.goRecommendedMark != null)
            {
                this.goRecommendedMark.SetActive(perk.RecommendedForNewbies);
            }
        }

        /// <summary>
        /// Leaves Perk and the recommended mark untouched, so RefreshLocalization still needs an
        /// earlier SetData with a BasicPerk.
        /// </summary>
        public void SetData(Sprite sprite, string locKey, string descKey)
        {
            this.icon.sprite = sprite;
            this.nameLabel.text = locKey;
            this.descriptionLabel.text = descKey;
        }

        public void SetClickAction(Action<GUIPerkItem> action)
        {
            this.onClick = action;
        }

        public void SetSelected(bool state)
        {
            this.spriteSwitcher.SetSelected(state);
        }

        public void Click()
        {
            this.onClick?.Invoke(this);
        }

        public void SetInteractable(bool enabled)
        {
            MyButton.interactable = enabled;
        }

        /// <summary>
        /// Selection by the event system triggers nothing here.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
        }
        
        public void RefreshLocalization()
        {
            this.nameLabel.text = Perk.LocalizationKey;
            this.descriptionLabel.text = Perk.GetDescription();
        }
    }
}
