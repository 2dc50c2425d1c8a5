/*
 * Runs the window where the player picks a frosting or icing for a dispenser, buys locked entries
 * and deletes custom ones. OpenWindow stores the current filling and a callback, hides the phone
 * and picks the tab matching that filling. Each tab shows a custom list and a predefined list of
 * one type, merged into VisibleElements, with the creator button placed first when a customizable
 * definition exists. Accepting either passes the selected filling to the callback and closes, or
 * pays for a locked entry. Deleting goes through a yes/no popup that pauses time and locks input
 * until answered.
 */
using WI;
using CS.GUI;
using CS.GUI.Popups;
using LanleTix;
using DarkTonic.MasterAudio;
using Baking.GUI.PhoneUI;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Baking.GUI.Dispensers
{
    public class CakeCoveringDispenserSetupWindow : DispenserSetupWindowBase
    {
        [SerializeField]
        [Header("Frosting/Icing Window")]
        private GUIButtonGroup tabs;

        [SerializeField]
        private CakeCoveringDispenserPredefinedList frostingView;
        [SerializeField]
        private CakeCoveringDispenserPredefinedList icingView;

        [SerializeField]
        private CakeCoveringDispenserCustomList customFrostingView;
        [SerializeField]
        private CakeCoveringDispenserCustomList customIcingView;

        [SerializeField]
        private DispenserSetupCreatorElement createCustomFillingButton;

        /// <summary>
        /// The dispenser's filling when the window opened, possibly null. It decides the starting
        /// tab and the element selected first.
        /// </summary>
        private CakeCoveringDefinitionInstance CurrentDispenserFillingData { get; set; }
        /// <summary>
        /// Receives the chosen filling when an unlocked element is confirmed. It is called before
        /// CloseWindow.
        /// </summary>
        private Action<CakeCoveringDefinitionInstance> SetNewDispenserFillingCallback { get; set; }

        /// <summary>
        /// Custom element waiting on the delete popup. The popup callbacks take no arguments, so
        /// OnAccept reads the element from here.
        /// </summary>
        private DispenserSetupCustomElement currentCakeCoveringListElement;

        /// <summary>
        /// Set together with SelectedElement in HandleSelectElement. OnAccept clears it when the
        /// deleted covering has the same unique name.
        /// </summary>
        public CakeCoveringDefinitionInstance SelectedFilling { get; private set; }

        public DispenserSetupElementBase SelectedElement { get; private set; }

        public void OpenWindow(CakeCoveringDefinitionInstance currentDispenserFillingData, Action<CakeCoveringDefinitionInstance> onSetNewDispenserFillingCallback)
        {
            Initialize();

            // The phone is hidden while the window is open. CloseWindow restores it only if it is
            // still in the hidden state.
            if (PhoneController.Me.IsNotNull())
            {
                PhoneController.Me.AnimateAnyToHidden();
            }

            CurrentDispenserFillingData = currentDispenserFillingData;
            SetNewDispenserFillingCallback = onSetNewDispenserFillingCallback;

            // With no current filling, tab index 0 (frosting) is selected.
            if (currentDispenserFillingData != null)
            {
                OpenTabWithCurrentFilling();
            }
            else
            {
                tabs.SelectIndex(0);
            }

            OpenWindow();

            OnControllerChanged(Game.Input.CurrentControllerType);
        }

        public override void CloseWindow()
        {
            if (PhoneController.Me.IsNotNull() && PhoneController.Me.State == PhoneController.PhoneState.Hidden)
            {
                PhoneController.Me.AnimateHiddenToAny();
            }

            base.CloseWindow();
        }

        protected override void Update()
        {
            base.Update();

            // The tab axis cycles tabs: negative moves to the previous tab, positive to the next,
            // and OpenTab then rebuilds the lists for the new index.
            if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Negative))
            {
                tabs.SelectPrevious();
                OpenTab(tabs.SelectedIndex);
            }

            if (Game.Input.UITabs.GetButtonDown(Rewired.AxisRange.Positive))
            {
                tabs.SelectNext();
                OpenTab(tabs.SelectedIndex);
            }

            // Accept and delete shortcuts are ignored while any popup is open, so these buttons do
            // not act on the list behind the delete confirmation.
            if (!GUIPopup.AnyPopupActive)
            {
                if (Game.Input.UIAccept2.GetButtonDown(Game.Input.JoystickControl, "inputAction_Accept"))
                {
                    HandleBuyOrSetupNewFilling();
                }

                if (Game.Input.UICancel2.GetButtonDown(Game.Input.JoystickControl, "dlc_cc_deleteCoveringGUITutorial"))
                {
                    // Only custom elements override DeleteElement. On predefined elements and the
                    // creator button, the base version does nothing.
                    SelectedElement.DeleteElement();
                }
            }
        }

        protected override void InitializeView()
        {
            base.InitializeView();

            tabs.AddListenerToButtons(() =>
            {
                OpenTab(tabs.SelectedIndex);
            });

            acceptButton?.onClick.AddListener(HandleBuyOrSetupNewFilling);

            // The delete handler is assigned rather than added, so running InitializeView again
            // does not register it twice.
            customFrostingView.OnDeleteElementClicked = HandleDeleteElement;
            customIcingView.OnDeleteElementClicked = HandleDeleteElement;
        }

        protected override void RefreshView()
        {
            // Both refresh paths rebuild the current tab without clicking the selected element
            // again. An index other than 0 or 1 refreshes nothing.
            switch (tabs.SelectedIndex)
            {
                case 0:
                    RefreshFrostingViews();
                    break;
                case 1:
                    RefreshIcingViews();
                    break;
            }
        }

        private void OpenTabWithCurrentFilling()
        {
            // Coverings of any other type fall back to the frosting tab.
            switch (CurrentDispenserFillingData.CakeCoveringType)
            {
                case CakeCoveringType.Frosting:
                    tabs.SelectIndex(0);
                    break;
                case CakeCoveringType.Icing:
                    tabs.SelectIndex(1);
                    break;
                default:
                    tabs.SelectIndex(0);
                    break;
            }
        }

        private void HideAllTabs()
        {
            frostingView.Hide();
            customFrostingView.Hide();
            icingView.Hide();
            customIcingView.Hide();
        }

        private void OpenTab(int index)
        {
            // All four lists are hidden first, so only the pair for the chosen type is visible
            // afterwards.
            HideAllTabs();

            switch (index)
            {
                case 0:
                    tabs.SelectIndex(0);
                    ShowFrosting(true);
                    break;
                case 1:
                    tabs.SelectIndex(1);
                    ShowIcing(true);
                    break;
            }
        }

        private void ShowFrosting(bool clickOnSelectedElement = true)
        {
            customFrostingView.Show();
            frostingView.Show();

            // Custom elements come first, then predefined ones. The result is materialized as a
            // list because SetupCreatorButton inserts into it next.
            VisibleElements = customFrostingView.VisibleElements.Union(frostingView.VisibleElements).ToList();

            // Order matters here. The creator button has to be inserted before the button group is
            // built from VisibleElements, or it would not be navigable.
            SetupCreatorButton(CakeCoveringType.Frosting);
            SetupContentElementsInButtonGroup();

            // Navigation setup is deferred to the end of the frame. The refresh paths pass false,
            // so the selected element is not clicked again.
            Game.Coroutines.StartWaitForEndOfFrame(() => SetupNavigation(clickOnSelectedElement));
        }

        private void RefreshFrostingViews()
        {
            ShowFrosting(clickOnSelectedElement: false);
        }

        private void ShowIcing(bool clickOnSelectedElement = true)
        {
            customIcingView.Show();
            icingView.Show();

            VisibleElements = customIcingView.VisibleElements.Union(icingView.VisibleElements).ToList();

            SetupCreatorButton(CakeCoveringType.Icing);
            SetupContentElementsInButtonGroup();

            Game.Coroutines.StartWaitForEndOfFrame(() => SetupNavigation(clickOnSelectedElement));
        }

        private void RefreshIcingViews()
        {
            ShowIcing(clickOnSelectedElement: false);
        }

        private void SetupCreatorButton(CakeCoveringType cakeCoveringType)
        {
            // The button stays hidden unless a customizable definition of this type exists, and
            // only the first such definition is used. It goes to index 0, so with no current
            // filling it becomes the initial selection.
            createCustomFillingButton.gameObject.SetActive(false);

            foreach (string id in Game.Configurations.Baking.CakeCoverings.CakeCoveringIDs)
            {
                CakeCoveringDefinition definition = Game.Configurations.Baking.CakeCoverings.FindCakeCoveringDefinition(id);
                if (definition.IsCustomizable && definition.CakeCoveringType == cakeCoveringType)
                {
                    createCustomFillingButton.gameObject.SetActive(true);

                    createCustomFillingButton.SetData(new CakeCoveringDefinitionInstance(id));

                    VisibleElements.Insert(0, createCustomFillingButton);

                    break;
                }
            }
        }

        protected override void SetupContentElementsInButtonGroup()
        {
            // With no elements there is nothing to select, so the button group is left as it was.
            if (VisibleElements.Count is 0)
            {
                return;
            }

            GameObject currentFillingGameObject = null;

            // Matches by ConfigurationID without breaking out of the loop, so if several visible
            // elements match, the last one is selected.
            if(CurrentDispenserFillingData != null)
            {
                foreach (DispenserSetupElementBase setupElementBase in VisibleElements)
                {
                    if (setupElementBase.CakeCoveringDefinitionInstance.ConfigurationID == CurrentDispenserFillingData.ConfigurationID)
                    {
                        currentFillingGameObject = setupElementBase.gameObject;
                    }
                }
            }

            // Falls back to the first element, the creator button when present, if there is no
            // current filling or it is not among this tab's elements, for example because the
            // search hid it.
            if (CurrentDispenserFillingData == null || currentFillingGameObject == null)
            {
                currentFillingGameObject = VisibleElements[0].gameObject;
            }

            contentElementsButtonGroup.InitDynamically(VisibleElements.Select(x => x.gameObject).ToList(),
                                                       currentFillingGameObject,
                                                       true,
                                                       HandleSelectElement);
        }

        protected override void HandleSelectElement()
        {
            base.HandleSelectElement();

            // Both properties are read from the group's selected item, so the accept handler sees
            // a matching element and filling.
            SelectedElement = contentElementsButtonGroup.SelectedItem.GetComponent<DispenserSetupElementBase>();
            SelectedFilling = SelectedElement.CakeCoveringDefinitionInstance;

            // Null-conditional calls let selection finish even when the baking service or its
            // events object is absent.
            Game.Services.GetService<BakingService>()?.DispensersEvents?.NotifyCakeCoveringDefinitionInstanceMenuSelected(SelectedFilling);
        }

        private void HandleBuyOrSetupNewFilling()
        {
            // Nothing to confirm when the tab has no elements.
            if (VisibleElements.Count <= 0)
            {
                return;
            }

            // Unlocked entries are applied at once. Locked ones are bought only if cash covers the
            // price; otherwise nothing happens. Example: price 150 and cash 200 unlock the product
            // and leave 50 cash.
            if (SelectedElement.IsUnlocked)
            {
                SetNewDispenserFillingCallback(SelectedFilling);

                CloseWindow();
            }
            else
            {
                if (PlayerStats.Me.Cash >= SelectedElement.Price)
                {
                    ProductsManager.Me.UnlockProduct(SelectedFilling.OriginalDefinition.ID, false);
                    PlayerStats.Me.ChangeCash(-SelectedElement.Price, PlayerStats.CashType.PRODUCTS);

                    RefreshAfterPurchase();
                }
            }
        }

        protected override void HandleOnSearchboxValueChanged(string newValue)
        {
            // Every list gets the new filter, hidden ones included. They store it and apply it
            // when next shown.
            frostingView.ApplySearchFilter(newValue);
            customFrostingView.ApplySearchFilter(newValue);
            icingView.ApplySearchFilter(newValue);
            customIcingView.ApplySearchFilter(newValue);

            base.HandleOnSearchboxValueChanged(newValue);
        }

        private void HandleDeleteElement(CakeCoveringDispenserCustomList viewPanel, DispenserSetupCustomElement cakeCoveringListElement)
        {
            // The flag and the input lock stay set until OnAccept or OnCancel clears them.
            deleteCoveringWindowOpened = true;
            LockInput(true);

            currentCakeCoveringListElement = cakeCoveringListElement;

            CS.GUI.GUIKitchen.Me.dlcDefaultPopup.Show(
                        string.Empty,
                        Localization.Get("dlc_cc_deleteCoveringDescription"),
                        Localization.Get("menu_yes"),
                        Localization.Get("menu_no"), () => OnAccept(), () => OnCancel(), "", "", "", "", true);
        }

        private void OnAccept()
        {
            // The covering is removed from the saved data before RefreshView, so the rebuilt lists
            // no longer include it.
            Game.Services.GetService<BakingService>().Data.CakeCoveringData.RemoveCakeCoveringDefinitionInstance(currentCakeCoveringListElement.CakeCoveringDefinitionInstance);

            // The deleted covering and the selection are compared by unique name.
            if (currentCakeCoveringListElement.CakeCoveringDefinitionInstance.UniqueName == SelectedFilling.UniqueName)
            {
                SelectedFilling = null;
            }

            RefreshView();

            if (contentElementsButtonGroup.Selectables.Any())
            {
                // After the rebuild, focus is moved to the group's first selectable, so keyboard
                // and controller navigation have a target.
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(contentElementsButtonGroup.Selectables.FirstOrDefault()?.gameObject);
            }

            deleteCoveringWindowOpened = false;
            LockInput(false);

            CS.GUI.GUIKitchen.Me.dlcDefaultPopup.Hide();
        }

        private void OnCancel()
        {
            // Cancel rebuilds and refocuses the same way as accept, but removes nothing.
            deleteCoveringWindowOpened = false;
            RefreshView();

            if (contentElementsButtonGroup.Selectables.Any())
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(contentElementsButtonGroup.Selectables.FirstOrDefault()?.gameObject);
            }

            CS.GUI.GUIKitchen.Me.dlcDefaultPopup.Hide();
            LockInput(false);
        }

        /// <summary>
        /// Each setting is the inverse of the other call, so every LockInput(true) must be matched
        /// by LockInput(false) to give back movement, actions, photo mode, the pause menu and time.
        /// </summary>
        private void LockInput(bool locked)
        {
            // Block kitchen/game UI
            GUIKitchen.Me.BlockPauseMenu(locked);
            Game.KitchenServices.KitchenInput.PlayerMovementEnabled = !locked;
            PhotoModeEffects.Me.BlockPhotomode = locked;
            ActionsManager.Me.StandardActionsAreLocked = locked;

            // Stop Time
            if (locked)
            {
                GameManager.Me.PauseTime();
            }
            else
            {
                GameManager.Me.UnpauseTime();
            }
        }
    }
}
