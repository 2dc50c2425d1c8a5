/*
 * Shows one player-made covering with its unique name, its own color tinting the icon, and the
 * hashtags of the definition it derives from. The delete button and DeleteElement both raise
 * OnDeleteClickAction with this element. The owning list assigns that action when binding, and
 * OnDestroy clears both the action and the button's listeners.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.Dispensers
{
    public class DispenserSetupCustomElement : DispenserSetupElementBase
    {
        [SerializeField]
        private Button deleteCoveringButton;
        [SerializeField]
        private DispenserSetupTagView tagsPanel;

        public Action<DispenserSetupCustomElement> OnDeleteClickAction;

        public void SetData(CakeCoveringDefinitionInstance cakeCoveringDefinitionInstance)
        {
            CakeCoveringDefinitionInstance = cakeCoveringDefinitionInstance;
            SetHashtags(Game.Configurations.Baking.CakeCoverings.FindCoveringHashtags(CakeCoveringDefinitionInstance.OriginalDefinition.NameID));
            SetNameLabel(CakeCoveringDefinitionInstance.UniqueName);
            SetCoveringColor(CakeCoveringDefinitionInstance.CakeCoveringColor);
        }

        protected void Awake()
        {
            // The listener reads OnDeleteClickAction at click time, so a handler assigned after
            // Awake is still used.
            deleteCoveringButton?.onClick.AddListener(() =>
            {
                OnDeleteClickAction?.Invoke(this);
            });
        }

        protected void OnDestroy()
        {
            OnDeleteClickAction = null;
            deleteCoveringButton?.onClick.RemoveAllListeners();
        }

        public override void DeleteElement()
        {
            if (deleteCoveringButton != null)
            {
                // Going through the button's onClick sends controller deletes down the same path
                // as pointer clicks.
                deleteCoveringButton.onClick?.Invoke();
            }
        }

        private void SetNameLabel(string text)
        {
            if (nameLabel != null)
            {
                nameLabel.text = text;
            }
        }

        private void SetCoveringColor(Color color)
        {
            if (coveringIconImage != null)
            {
                coveringIconImage.color = color;
            }
        }

        private void SetHashtags(System.Collections.Generic.List<BakingHashtag> hashtags)
        {
            tagsPanel.SetData(hashtags);
        }
    }
}
