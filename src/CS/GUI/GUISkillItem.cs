/*
 * Renders one skill-tree entry from a BasicSkill. It shows a background set for bought, buyable or
 * locked, a row of upgrade-level pips, and either the cost of the next level or the fame level
 * that unlocks it. SetData stores the skill and the inScreenGUI flag and refreshes.
 * RefreshSkillItem reads PlayerStats and SkillSystem afresh on each call, so the entry only
 * reflects changes to fame, level or skill points when the owner calls it again. Clicks go to a
 * callback set with SetClickAction.
 */
using WI;
namespace CS.GUI
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using LanleTix;

    /// <summary>
    /// show skill image, name, descriptions, unlck-level image, skill cost
    /// </summary>
    public class GUISkillItem : MonoBehaviour
    {
        [Header("Background")]
        [SerializeField]
        private SelectedDeselectedSpriteSwitcher spriteSwitcher;
        [SerializeField]
        private Image bgImage;
        /// <summary>
        /// Background sprite pairs: sBought for a level above zero, sNotBought when unbought with
        /// enough fame, and sNotAvailable otherwise.
        /// </summary>
        [SerializeField]
        private ButtonSpriteSet sBought;
        [SerializeField]
        private ButtonSpriteSet sNotBought;
        [SerializeField]
        private ButtonSpriteSet sNotAvailable;

        [Header("Upgrade levels")]
        [SerializeField]
        private GameObject goUpgradeLevels;
        /// <summary>
        /// One pip per upgrade level, lit in order from the first.
        /// </summary>
        [SerializeField]
        private List<SelectedDeselectedSpriteSwitcher> upgradeLevels;

        [SerializeField]
        private GameObject goSkillCost;

        [SerializeField]
        private GameObject goUnlockFame;

        [Header("Text")]
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI nameLabel;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI descriptionLabel;

        [SerializeField]
        private AutoLocalizedTextMeshProUGUI skillCostGoldLabel;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI skillCostRedLabel;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI unlockFameLabel;

        [SerializeField]
        private RectTransform rtTop;
        [SerializeField]
        private RectTransform rtBottom;

        private Button myButton = null;
        private Action<GUISkillItem> onClick;

        /// <summary>
        /// Passed on to Skill.GetDescription.
        /// </summary>
        private bool inScreenGUI;

        public RectTransform RTTop { get => rtTop; }
        public RectTransform RTBottom { get => rtBottom; }
        public Button MyButton
        {
            get
            {
                if (myButton == null)
                {
                    myButton = GetComponent<Button>();
                }
                return myButton;
            }
        }
        public BasicSkill Skill { get; private set; }

        public void SetData(BasicSkill skill, bool inScreenGUI = false)
        {
            this.Skill = skill;
            this.inScreenGUI = inScreenGUI;
            RefreshLocalization();
            RefreshSkillItem();
        }
        /// <summary>
        /// Depending on skill level it changes background sprite and selection sprite, number of upgrade levels
        /// If PlayerStats fame level less that skill unlock fame level shows lock icon
        /// </summary>
        public void RefreshSkillItem()
        {
            // Each call compares fame with the skill's minimum, so all three parts agree on locked
            // versus unlocked.
            SetBackground(this.Skill.UpgradeLevel, PlayerStats.Me.fameLevel >= Skill.MinimalFameLevel);
            SetUpgradeLevels(this.Skill.UpgradeLevel, PlayerStats.Me.fameLevel >= Skill.MinimalFameLevel);
            SetCostInfo(this.Skill.UpgradeLevel, PlayerStats.Me.fameLevel >= Skill.MinimalFameLevel);
            RefreshLocalization();
        }

        public void RefreshLocalization()
        {
            this.nameLabel.text = Skill.LocalizationKey;
            this.descriptionLabel.text = Skill.GetDescription(inScreenGUI);
        }

        private void SetBackground(int skillLevel, bool hasEnoughFame)
        {
            // A bought skill keeps the bought look even if fame is below the minimum.
            if (skillLevel > 0)
            {
                //Has Skill
                this.SetBackgroundSprites(this.sBought);
            }
            else
            {
                if (hasEnoughFame)
                {
                    //Doesn't have Skill, but has enough fame
                    this.SetBackgroundSprites(this.sNotBought);
                }
                else
                {
                    //Doesn't have skill and doesn't have enough fame
                    this.SetBackgroundSprites(this.sNotAvailable);
                }
            }
        }

        private void SetBackgroundSprites(ButtonSpriteSet set)
        {
            // The image starts on the deselected sprite; the switcher keeps both so later
            // selection can swap between them.
            this.bgImage.sprite = set.Deselected;
            this.spriteSwitcher.selectedSprite = set.Selected;
            this.spriteSwitcher.deselectedSprite = set.Deselected;
        }

        private void SetUpgradeLevels(int skillLevel, bool hasEnoughFame)
        {
            if (hasEnoughFame)
            {
                this.goUpgradeLevels.SetActive(true);
                for (int i = 0; i < upgradeLevels.Count; i++)
                {
                    // Example: level 2 with three pips lights pips 0 and 1 and leaves pip 2 dark.
                    upgradeLevels[i].SetSelected(skillLevel > i);
                }
            }
            else
            {
                // Locked skills hide the pips entirely, whatever their level.
                this.goUpgradeLevels.SetActive(false);
            }
        }

        /// <summary>
        /// Shows skill cost
        /// If SkillSystem has enough SkillPoints for skill upgrade, shows yellow cost
        /// Otherwise red
        /// If skill already bought, tis max level
        /// If fame is not enough, show unlock fame instead
        /// </summary>
        /// <param name="skillLevel"></param>
        /// <param name="hasEnoughFame"></param>
        private void SetCostInfo(int skillLevel, bool hasEnoughFame)
        {
            if (hasEnoughFame)
            {
                this.goUnlockFame.SetActive(false);
                // Reads the skill directly rather than the parameter; at level 3 no next cost is
                // shown.
                if (this.Skill.UpgradeLevel == 3)
                {
                    this.goSkillCost.SetActive(false);
                }
                else
                {
                    this.goSkillCost.SetActive(true);
                    // Equal counts as affordable: 5 points against a cost of 5 shows the gold
                    // label.
                    if (SkillSystem.Me.SkillPoints >= Skill.SkillPointsForNextLevel)
                    {
                        skillCostGoldLabel.gameObject.SetActive(true);
                        skillCostRedLabel.gameObject.SetActive(false);
                        // The number and the localized suffix are joined with no space between
                        // them.
                        skillCostGoldLabel.text = Skill.SkillPointsForNextLevel + Localization.Get("ui_sp");
                    }
                    else
                    {
                        skillCostGoldLabel.gameObject.SetActive(false);
                        skillCostRedLabel.gameObject.SetActive(true);
                        skillCostRedLabel.text = Skill.SkillPointsForNextLevel + Localization.Get("ui_sp");
                    }
                }
            }
            else
            {
                this.goSkillCost.SetActive(false);
                this.goUnlockFame.SetActive(true);

                // Example: minimum fame 4 gives "4 " plus the fame icon, which replaces [X] in the
                // localized unlock text.
                string addText = Skill.MinimalFameLevel + " " + TextIconsBank.Me.textIconFame;

                string finalText = Localization.Get("ui_unlock_at").Replace("[X]",addText);

                unlockFameLabel.text = finalText;
            }
        }

        public void SetClickAction(Action<GUISkillItem> action)
        {
            this.onClick = action;
        }

        public void SetSelected(bool selected)
        {
            this.spriteSwitcher.SetSelected(selected);
        }

        /// <summary>
        /// Has the switcher apply its current sprite again, for instance after SetBackgroundSprites
        /// gave it a new pair.
        /// </summary>
        public void ApplySelectionSprite()
        {
            this.spriteSwitcher.ApplySprite();
        }

        public void Click()
        {
            // Does nothing until SetClickAction has provided a callback.
            this.onClick?.Invoke(this);
        }
    }
}
