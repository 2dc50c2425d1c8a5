/*
 * One row in the perk list. It shows a perk's icon, localized name, description and point cost,
 * plus select and buy buttons. SetData stores the perk and the two click callbacks, and
 * RefreshView redraws every visual from the skill systems. Disabling the row clears the perk, so a
 * re-enabled row stays blank until SetData and RefreshView run again. Clicks are passed back to
 * the owner with this row as the argument, and the owner decides what selecting or buying does.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.PerkHub
{
    public class PerkElement : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField]
        private Image perkIcon;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI perkName;
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI perkDescription;

        [SerializeField]
        private GameObject separatorObject;

        [SerializeField]
        private Button selectButton;
        [SerializeField]
        private Animator selectButtonAnimator;

        [SerializeField]
        private GameObject buyPerkParent;
        [SerializeField]
        private TMPro.TextMeshProUGUI buyPerkPointsLabel;
        [SerializeField]
        private Button buyButton;
        [SerializeField]
        private Animator buyButtonAnimator;

        #endregion

        #region Properties and Fields

        public BasicPerk AssignedPerk
        {
            get;
            private set;
        }

        private Action<PerkElement> SelectCallback
        {
            get;
            set;
        }

        private Action<PerkElement> BuyCallback
        {
            get;
            set;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only stores the values. The caller must call RefreshView afterward to redraw.
        /// </summary>
        public void SetData(BasicPerk basicPerk, Action<PerkElement> selectCallback, Action<PerkElement> buyCallback)
        {
            AssignedPerk = basicPerk;
            SelectCallback = selectCallback;
            BuyCallback = buyCallback;
        }

        /// <summary>
        /// Returns early when no perk is assigned. This happens right after instantiation and after
        /// OnDisable.
        /// </summary>
        public void RefreshView()
        {
            if (AssignedPerk == null)
            {
                return;
            }

            perkIcon.sprite = BakingSkillSystem.Me.GetPerkSprite(AssignedPerk);
            perkName.text = Localization.Get(AssignedPerk.LocalizationKey);
            perkDescription.text = AssignedPerk.GetDescription();

            // The buy area is shown only while the perk is not yet bought.
            buyPerkParent.SetActive(!LanleTix.TemporalSingleton<SkillSystem>.Me.IsPerkBought(AssignedPerk.ID));
            buyPerkPointsLabel.text = BakingSkillSystem.Me.GetRequiredPerkPointsForPerk(AssignedPerk).ToString();

            RefreshSelectButtonView();
            RefreshBuyButtonView();
            // Hides the separator on the last sibling. With 3 children, index 2 equals 3 − 1, so
            // it is off. childCount also counts inactive pooled rows, so a row followed by hidden
            // rows keeps its separator.
            if (transform.parent != null)
            {
                separatorObject?.SetActive(transform.GetSiblingIndex() != transform.parent.childCount - 1);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Unlock is checked before purchase. An unlocked perk shows "Selected", a bought but not
        /// unlocked perk shows "Normal", and any other perk is disabled.
        /// </summary>
        private void RefreshSelectButtonView()
        {
            if (AssignedPerk.IsUnlock)
            {
                selectButton.interactable = true;
                selectButtonAnimator?.Play("Selected");
                return;
            }
            if (LanleTix.TemporalSingleton<SkillSystem>.Me.IsPerkBought(AssignedPerk.ID))
            {
                selectButton.interactable = true;
                selectButtonAnimator?.Play("Normal");
                return;
            }
            selectButton.interactable = false;
            selectButtonAnimator?.Play("Disabled");
        }

        /// <summary>
        /// Interactivity follows the baking skill system's CanBuyPerk alone.
        /// </summary>
        private void RefreshBuyButtonView()
        {
            if (BakingSkillSystem.Me.CanBuyPerk(AssignedPerk) == false)
            {
                buyButton.interactable = false;
                buyButtonAnimator?.Play("Disabled");
                return;
            }
            buyButton.interactable = true;
            buyButtonAnimator?.Play("Normal");
        }

        protected virtual void OnEnable()
        {
            Localization.OnLanguageChange += OnLanguageChange;

            selectButton.onClick.AddListener(HandleSelectButtonOnClicked);
            buyButton.onClick.AddListener(HandleBuyButtonOnClicked);

            // For a reused row the perk was cleared on disable, so this refresh does nothing. The
            // owner refreshes after SetData.
            RefreshView();
        }

        protected virtual void OnDisable()
        {
            Localization.OnLanguageChange -= OnLanguageChange;

            selectButton.onClick.RemoveListener(HandleSelectButtonOnClicked);
            buyButton.onClick.RemoveListener(HandleBuyButtonOnClicked);

            // Clearing the perk makes later RefreshView calls on this inactive row no-ops.
            AssignedPerk = null;
        }

        private void OnLanguageChange(string language)
        {
            RefreshView();
        }

        private void HandleSelectButtonOnClicked()
        {
            SelectCallback?.Invoke(this);
        }

        private void HandleBuyButtonOnClicked()
        {
            BuyCallback?.Invoke(this);
        }

        #endregion
    }
}
