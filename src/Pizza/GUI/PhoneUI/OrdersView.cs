/*
 * Shows the orders list in the phone's orders app, with tab index 0 for active orders and index 1
 * for archived ones. Refresh always returns to the first tab, and tab buttons or gamepad tab input
 * switch the visible panel. A reroll panel shows the reroll perk's remaining uses. It is visible
 * only when that perk is unlocked and the game is not in Sandbox state, and it refreshes on the
 * perk's events while the view is shown. It also records whether a push notification arrived until
 * MarkAsRead clears it.
 */
using Baking.GUI.PhoneUI;
using CS.GUI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using PhoneController = Baking.GUI.PhoneUI.PhoneController;

namespace Pizza.GUI.PhoneUI {

    [AddComponentMenu("UI Pizza Orders View")]
    public class OrdersView : MobileAppView, IPushNotification {

        [SerializeField] private GUIButtonGroup tabs;
        [SerializeField] private ActiveOrdersPanel activeOrders;
        [SerializeField] private ArchivedOrdersPanel archivedOrders;
        [SerializeField] private GameObject rerollPanel;
        [SerializeField] private TMP_Text rerollLabel;

        public bool PushedNotification { get; private set; }

        protected override void InitView() {
            base.InitView();
            // Every tab button click re-applies panel visibility and the reroll state from the
            // newly selected index.
            tabs.AddListenerToButtons(ShowCurrentTab);
        }

        protected override void OnShowView() {
            base.OnShowView();
            // Handlers are added on show and removed in OnHideView, so repeated show and hide
            // cycles do not stack duplicate subscriptions.
            if (SkillSystem.TryGetPerkStatic(out RerollOrderPizzaPerk rerollPerk)) {
                rerollPerk.OnPerkUnlock += RefreshReroll;
                rerollPerk.PerkReset += RefreshReroll;
                rerollPerk.PerkUsed += RefreshReroll;
            }

            activeOrders.SetupSelectionToFirstRecipe();
        }

        protected override void OnHideView() {
            base.OnHideView();
            if (SkillSystem.TryGetPerkStatic(out RerollOrderPizzaPerk rerollPerk)) {
                rerollPerk.OnPerkUnlock -= RefreshReroll;
                rerollPerk.PerkReset -= RefreshReroll;
                rerollPerk.PerkUsed -= RefreshReroll;
            }
        }

        public override void Refresh() {
            base.Refresh();

            // Both panels are hidden before tab 0 is selected, so ShowCurrentTab starts from a
            // known state.
            activeOrders.gameObject.SetActive(false);
            archivedOrders.gameObject.SetActive(false);

            tabs.SelectIndex(0);
            ShowCurrentTab();
        }

        private void ShowCurrentTab() {
            // An index other than 0 or 1 leaves both panels hidden.
            activeOrders.gameObject.SetActive(tabs.SelectedIndex == 0);
            archivedOrders.gameObject.SetActive(tabs.SelectedIndex == 1);
            RefreshReroll();
        }

        /// <summary>
        /// Adapter whose parameter fits the perk event handlers; the flag is ignored because the
        /// panel state is read again from the perk.
        /// </summary>
        private void RefreshReroll(bool canBeUsed) {
            RefreshReroll();
        }

        private void RefreshReroll() {
            if (SkillSystem.TryGetPerkStatic(out RerollOrderPizzaPerk rerollPerk)) {
                // The panel needs both conditions: the perk is unlocked and the GameState flags do
                // not include Sandbox.
                rerollPanel.gameObject.SetActive(rerollPerk.IsUnlock && !LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox));
                rerollLabel.SetText(rerollPerk.UsageLeft.ToString());
            }
        }

        /// <summary>
        /// Set by a push notification and cleared only by MarkAsRead.
        /// </summary>
        public void OnPushNotification() {
            PushedNotification = true;
        }

        public void MarkAsRead() {
            PushedNotification = false;
        }

        private void Update() {
            // Gamepad input is handled only while the view is active. The negative axis selects
            // the previous tab and the positive axis the next one, and the return stops a second
            // switch in the same frame.
            if (Active && Game.Input.JoystickControl) {
                ShowHintsForGamepad();

                if (Game.Input.UITabs.GetButtonDown(AxisRange.Negative)) {
                    tabs.SelectPrevious();
                    ShowCurrentTab();
                    return;
                }

                if (Game.Input.UITabs.GetButtonDown(AxisRange.Positive)) {
                    tabs.SelectNext();
                    ShowCurrentTab();
                }
            }
        }
    }

}
