/*
 * One row of the perk reward panel, showing a perk's icon, name and description along with its
 * selected state. As with the ingredient row, Init stores the id and callback and starts
 * unselected, and a click redraws the row from the callback's answer. Clear lets the panel
 * unselect this row without calling back when another perk is picked.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI
{
    public class RewardSelectionPerk : MonoBehaviour
    {
        public Image background;

        [SerializeField]
        private Image icon;

        [SerializeField]
        private Image checkMark;

        [SerializeField]
        private TMP_Text perkName;

        [SerializeField]
        private TMP_Text perkDescription;

        [SerializeField]
        private Sprite backgroundSelected;

        [SerializeField]
        private Sprite backgroundNotSelected;

        [SerializeField]
        private Color selectedTextColor;

        [SerializeField]
        private Color notSelectedTextColor;

        [SerializeField]
        private Button selectionButton;

        /// <summary>
        /// Read by the panel to tell which rows to clear when a different perk is picked.
        /// </summary>
        public int Id { get; private set; }

        public Button SelectionButton => selectionButton;

        private Func<int, bool> onClick;

        private void Awake()
        {
            this.selectionButton.onClick.AddListener(this.Click);
        }

        public void Init(int id, Func<int, bool> onClick)
        {
            this.onClick = onClick;
            Id = id;
            // When the perk is not found, the icon and texts keep their earlier content.
            if (SkillSystem.TryGetPerkStatic<BasicPerk>(id, out var perk))
            {
                icon.sprite = PizzaSkillSystem.Me.GetPerkSprite(perk);
                perkName.SetText(Localization.Get(perk.LocalizationKey), true);
                perkDescription.SetText(perk.GetDescription(), true);
            }
            Set(selected: false);
        }

        /// <summary>
        /// Only redraws; it does not call the callback or change the panel's pick.
        /// </summary>
        public void Clear()
        {
            Set(false);
        }

        private void Click()
        {
            if (onClick != null)
            {
                Set(onClick(Id));
            }
        }

        private void Set(bool selected)
        {
            background.sprite = (selected ? backgroundSelected : backgroundNotSelected);
            checkMark.enabled = selected;
            // Only the description changes colour; the name keeps its own.
            perkDescription.color = (selected ? selectedTextColor : notSelectedTextColor);
        }
    }
}
