/*
 * Phone view listing the available baking perks. Each time it is shown, and on every language
 * change, it asks the baking skill system for the perk list. It then syncs a pool of perk rows to
 * that list. Row clicks come back here: select toggles a perk's unlock flag, and buy opens the
 * confirmation pop-up. Either action then redraws every row. Under joystick control, Update also
 * drives the vertical scrollbar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.PhoneUI.PerkHub
{
    public class PerksView : MobileAppView
    {
        #region Serialized Fields

        [SerializeField]
        private RectTransform spawningParent;
        [SerializeField]
        private PerkElement perkElementPrefab;

        [SerializeField]
        private BuyPerkPopUp buyPerkPopUp;

        [SerializeField]
        private Scrollbar scroll;

        #endregion

        #region Properties and Fields

        /// <summary>
        /// Rows are created on demand and never destroyed. Extra rows are only deactivated for
        /// reuse.
        /// </summary>
        private List<PerkElement> SpawnedPerkElements
        {
            get;
            set;
        } = new List<PerkElement>();

        #endregion

        #region Private Fields

        private float scrollSpeed = 10f;

        #endregion

        #region Protected Methods

        /// <summary>
        /// The perk list is fetched again on every show, so rows reflect the current state.
        /// </summary>
        protected override void OnShowView()
        {
            base.OnShowView();

            UpdateView(BakingSkillSystem.Me.GetBakingAvailablePerks());
        }

        protected virtual void OnEnable()
        {
            Localization.OnLanguageChange += OnLanguageChange;
        }

        protected virtual void OnDisable()
        {
            Localization.OnLanguageChange -= OnLanguageChange;
        }

        private void Update()
        {
            if (!Game.Input.JoystickControl)
            {
                return;
            }
            FakeCanvasPointer.ControlVerticalScroll(scroll, scrollSpeed, true, true);
        }

        #endregion

        #region Private Methods

        private void OnLanguageChange(string language)
        {
            UpdateView(BakingSkillSystem.Me.GetBakingAvailablePerks());
        }

        private void UpdateView(List<BasicPerk> perksToDisplay)
        {
            // Negative when the pool is larger than the list, so nothing is created. For example,
            // 5 rows and 3 perks gives −2.
            int amountToCreate = perksToDisplay.Count - SpawnedPerkElements.Count;

            for (int i = 0; i < amountToCreate; i++)
            {
                PerkElement perkElement = Instantiate(perkElementPrefab, spawningParent);
                SpawnedPerkElements.Add(perkElement);
            }

            // Continuing the example, rows 0–2 are activated and filled, and rows 3–4 are hidden.
            // Activation comes before SetData, so the row's own OnEnable refresh finds no perk and
            // the explicit refresh below draws it.
            for (int i = 0; i < SpawnedPerkElements.Count; i++)
            {
                if (i < perksToDisplay.Count)
                {
                    SpawnedPerkElements[i].gameObject.SetActive(true);
                    SpawnedPerkElements[i].SetData(perksToDisplay[i], HandlePerkElementOnSelect, HandlePerkElementOnBuy);
                    SpawnedPerkElements[i].RefreshView();
                }
                else
                {
                    SpawnedPerkElements[i].gameObject.SetActive(false);
                }
            }
        }

        private void HandlePerkElementOnSelect(PerkElement perkElement)
        {
            // Toggles the flag, so clicking an unlocked perk unlocks it no more.
            perkElement.AssignedPerk.ForceSetUnlock(!perkElement.AssignedPerk.IsUnlock);

            // Inactive rows are included but do nothing, since their perk was cleared.
            SpawnedPerkElements.ForEach((element) =>
            {
                element.RefreshView();
            });
        }

        private void HandlePerkElementOnBuy(PerkElement perkElement)
        {
            // Cancel is null, so cancelling only hides the pop-up. The purchase and the redraw of
            // every row happen only on accept.
            buyPerkPopUp.Show(perkElement.AssignedPerk, BakingSkillSystem.Me.GetRequiredPerkPointsForPerk(perkElement.AssignedPerk), null, () =>
            {
                BakingSkillSystem.Me.BuyPerk(perkElement.AssignedPerk);

                SpawnedPerkElements.ForEach((element) =>
                {
                    element.RefreshView();
                });
            });
        }

        #endregion
    }
}
