/*
 * A list row for one cake covering instance. SetData chooses one of three layouts. An instance
 * stored in the saved baking data shows a delete button, its unique name, its colour-tinted icon
 * and an empty bottom label. A customizable definition that is not stored shows an add image and
 * bottom text that depends on the covering type. Any other definition shows a white icon and its
 * hashtags. SetData first hides the delete button, the add image and the icon, so only the chosen
 * layout's parts are visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class UICakeCoveringListElement : UIListElement
    {
        #region Events
        /// <summary>
        /// Raised with this element when its delete button is clicked; Awake connects it to the
        /// button and OnDestroy clears it.
        /// </summary>
        public event Action<UICakeCoveringListElement> DeleteClicked;
        #endregion

        #region Fields

        [SerializeField]
        private Image addCustomizableImage;
        [SerializeField]
        private Image coveringIconImage;
        [SerializeField]
        private AutoLocalizedText nameLabel;
        [SerializeField]
        private AutoLocalizedText bottomLabel;
        [SerializeField]
        private Button deleteCoveringButton;
        [SerializeField]
        private Animator buttonAnimator;

        [Header("[ Localization ]")]
        [SerializeField]
        private string customizableFrostingBottomLabelText;
        [SerializeField]
        private string customizableIcingBottomLabelText;

        #endregion

        #region Properties
        public Baking.CakeCoveringDefinitionInstance CakeCoveringDefinitionInstance { get; private set; }

        #endregion

        #region Methods

        public override void SetSelectedState(bool selected)
        {
            base.SetSelectedState(selected);

            if (selected)
            {
                // Plays the animator state named Selected or Deselected to match the selection
                // state.
                buttonAnimator?.Play("Selected");
            }
            else
            {
                buttonAnimator?.Play("Deselected");
            }
        }

        public void SetData(Baking.CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance)
        {
            CakeCoveringDefinitionInstance = cakeCoveringDefinitionInstance;

            DisableMutableElements();

            // If the baking service is missing, the null result falls back to false, so the
            // instance is laid out as not stored.
            if (Game.Services.GetService<Baking.BakingService>()?.Data.CakeCoveringData.ContainsCakeCoveringDefinitionInstance(cakeCoveringDefinitionInstance) ?? false)
            {
                deleteCoveringButton?.gameObject.SetActive(true);

                // Passes the instance's UniqueName through the same localization lookup that is
                // used for definition IDs.
                SetNameLabel(CakeCoveringDefinitionInstance.UniqueName);
                SetCoveringIcon(CakeCoveringDefinitionInstance.OriginalDefinition.IconSprite, CakeCoveringDefinitionInstance.CakeCoveringColor);

                bottomLabel.text = string.Empty;
            }
            else
            {
                if (cakeCoveringDefinitionInstance.OriginalDefinition.IsCustomizable)
                {
                    SetNameLabel(CakeCoveringDefinitionInstance.OriginalDefinition.LocID);
                    addCustomizableImage?.gameObject.SetActive(true);

                    // Any covering type other than Icing gets the frosting text.
                    bottomLabel.text = cakeCoveringDefinitionInstance.CakeCoveringType == Baking.CakeCoveringType.Icing ? customizableIcingBottomLabelText : customizableFrostingBottomLabelText;
                }
                else
                {
                    SetNameLabel(CakeCoveringDefinitionInstance.OriginalDefinition.LocID);
                    SetCoveringIcon(CakeCoveringDefinitionInstance.OriginalDefinition.IconSprite, Color.white);

                    bottomLabel.text = GetCakeCoveringHashtags(cakeCoveringDefinitionInstance);
                }
            }
        }

        protected virtual void Awake()
        {
            // The lambda captures this element, so subscribers receive the row whose button was
            // pressed.
            deleteCoveringButton?.onClick.AddListener(() => DeleteClicked?.Invoke(this));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Drops all subscribers and button listeners when the element is destroyed.
            DeleteClicked = null;
            deleteCoveringButton?.onClick.RemoveAllListeners();
        }

        private void DisableMutableElements()
        {
            deleteCoveringButton?.gameObject.SetActive(false);
            addCustomizableImage?.gameObject.SetActive(false);
            coveringIconImage?.gameObject.SetActive(false);
        }

        private void SetNameLabel(string locID)
        {
            string name = Localization.Get(locID);

            // The search filter name is set to the same localized text as the label, even when
            // there is no label to show it.
            SearchFilterName = name;

            if (nameLabel != null)
            {
                nameLabel.text = name;
            }
        }

        private void SetCoveringIcon(Sprite sprite, Color color)
        {
            // The icon is shown only when an image is assigned; without one the sprite and colour
            // are ignored.
            if (coveringIconImage != null)
            {
                coveringIconImage.gameObject.SetActive(true);
                coveringIconImage.sprite = sprite;
                coveringIconImage.color = color;
            }
        }

        private string GetCakeCoveringHashtags(Baking.CakeCoveringDefinitionInstance cakeCovering)
        {
            List<Baking.BakingHashtag> hashtagList = Game.Configurations.Baking.CakeCoverings.FindCoveringHashtags(cakeCovering.ConfigurationID);
            string hashtagText = string.Empty;

            // Prefixes each hashtag with '#' and follows it with a space. For example, two tags
            // "a" and "b" give "#a #b " with a trailing space, and an empty list gives an empty
            // string.
            hashtagList.ForEach((Baking.BakingHashtag element) => hashtagText += "#" + element.Hashtag + " ");

            return hashtagText;
        }

        #endregion
    }
}
