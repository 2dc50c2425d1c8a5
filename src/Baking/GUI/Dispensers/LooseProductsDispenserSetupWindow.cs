/*
 * Lets the player choose a dispenser's loose product. Tab 0 shows toppings and tab 1 shows
 * dustings, each with its own list. If the dispenser type has the DecorationSide flag, the tabs
 * are visible and each list shows only its own type. Otherwise the tabs are hidden, the title is
 * shown, and each list also takes the other type. Opening hides the phone, and closing brings it
 * back if it is hidden. Accept either passes an unlocked product's ID to the callback, or buys a
 * locked one with cash.
 */
using WI;
using System.Linq;
using CS.GUI;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

using Baking.GUI.PhoneUI;

namespace Baking.GUI.Dispensers
{
    public class LooseProductsDispenserSetupWindow : DispenserSetupWindowBase
    {
        [SerializeField, Header("Loose Products Window")]
        private GUIButtonGroup tabs;

        [SerializeField] private LooseProductsDispenserPredefinedList toppingView;
        [SerializeField] private LooseProductsDispenserPredefinedList dustingView;
        [SerializeField] private AutoLocalizedText looseProductsTitleText;

        private LooseProductDispenserData CurrentDispenserFillingData { get; set; }
        private System.Action<int> SetNewDispenserFillingCallback { get; set; }

        public LooseProductDispenserData SelectedFilling { get; private set; }
        public DispenserSetupElementBase SelectedElement { get; private set; }
        public bool ShowTabs { get; private set; }


        public void OpenWindow(int looseProductID, LooseProductsDispenserType dispenserType, System.Action<int> toppingSelectedCallback)
        {
            Initialize();

            if (PhoneController.Me.IsNotNull())
            {
                PhoneController.Me.AnimateAnyToHidden();
            }

            CurrentDispenserFillingData = Game.Configurations.Baking.LooseProducts.FindLooseProductDispenserData(looseProductID);
            SetNewDispenserFillingCallback = toppingSelectedCallback;
            toppingView.TargetDispenserType = dispenserType;
            dustingView.TargetDispenserType = dispenserType;

            // ShowTabs drives both the tab visibility and the type widening below.
            ShowTabs = dispenserType.HasFlag(LooseProductsDispenserType.DecorationSide);

            // For example, with no DecorationSide flag, the topping list also shows dustings and
            // the dusting list also shows toppings.
            toppingView.AdditionalProductTypeToDisplay = ShowTabs ? LooseProductType.None : LooseProductType.Dusting; 
            dustingView.AdditionalProductTypeToDisplay = ShowTabs ? LooseProductType.None : LooseProductType.Topping; 

            UpdateVisibleTabs();

            if (CurrentDispenserFillingData != null)
            {
                // Opens the tab that matches the current product's type.
                OpenTabWithCurrentFilling();
            }
            else
            {
                // With no current product, index 0 is chosen when the tabs show, and index 1 when
                // they are hidden.
                tabs.SelectIndex(ShowTabs ? 0 : 1);
            }

            base.OpenWindow();
            OnControllerChanged(Game.Input.CurrentControllerType);
        }

        public override void CloseWindow()
        {
            if(PhoneController.Me.IsNotNull())
            {
                // Restores the phone only if it is hidden, matching the hide done on open.
                if(PhoneController.Me.State == PhoneController.PhoneState.Hidden)
                {
                    PhoneController.Me.AnimateHiddenToAny();
                }
            }

            base.CloseWindow();
        }
        
        protected override void Update()
        {
            base.Update();
        
            // The negative tab axis goes to the previous tab and the positive one to the next, and
            // each then opens the selected tab.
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
        
            // The gamepad accept action runs the same handler as the accept button.
            if (Game.Input.UIAccept2.GetButtonDown(Game.Input.JoystickControl, "inputAction_Accept"))
            {
                HandleBuyOrSetupNewFilling();
            }
        }

        protected override void InitializeView()
        {
            base.InitializeView();

            tabs.AddListenerToButtons(() => OpenTab(tabs.SelectedIndex));

            acceptButton?.onClick.AddListener(HandleBuyOrSetupNewFilling);
        }

        protected override void RefreshView()
        {
            // Only indices 0 and 1 refresh anything.
            switch (tabs.SelectedIndex)
            {
                case 0:
                    RefreshToppingView();
                    break;
                case 1:
                    RefreshDustingView();
                    break;
            }
        }

        private void UpdateVisibleTabs()
        {
            foreach (var selectable in tabs.Selectables)
            {
                selectable.gameObject.SetActive(ShowTabs);
            }

            // The title is shown only when the tabs are hidden.
            looseProductsTitleText.gameObject.SetActive(!ShowTabs);
        }

        private void OpenTabWithCurrentFilling()
        {
            switch (CurrentDispenserFillingData.LooseProductType)
            {
                case LooseProductType.Topping:
                    tabs.SelectIndex(0);
                    break;
                case LooseProductType.Dusting:
                    tabs.SelectIndex(1);
                    break;
                // Any other product type opens the topping tab.
                default:
                    tabs.SelectIndex(0);
                    break;
            }
        }

        private void HideAllTabs()
        {
            toppingView.Hide();
            dustingView.Hide();
        }

        private void OpenTab(int index)
        {
            // Both lists are hidden first, so only one is active, and a search rebuilds only that
            // one.
            HideAllTabs();

            switch (index)
            {
                case 0:
                    tabs.SelectIndex(0);
                    ShowTopping();
                    break;
                case 1:
                    tabs.SelectIndex(1);
                    ShowDusting();
                    break;
            }
        }

        private void ShowTopping(bool clickOnSelectedElement = true)
        {
            toppingView.Show();
            VisibleElements = toppingView.VisibleElements.ToList();
            SetupContentElementsInButtonGroup();
            Game.Coroutines.StartWaitForEndOfFrame(()=>SetupNavigation(clickOnSelectedElement));
        }

        private void RefreshToppingView()
        {
            ShowTopping(false);
        }

        private void ShowDusting(bool clickOnSelectedElement = true)
        {
            dustingView.Show();
            VisibleElements = dustingView.VisibleElements.ToList();
            SetupContentElementsInButtonGroup();
            Game.Coroutines.StartWaitForEndOfFrame(()=>SetupNavigation(clickOnSelectedElement));
        }

        private void RefreshDustingView()
        {
            ShowDusting(false);
        }

        protected override void SetupContentElementsInButtonGroup()
        {
            if (VisibleElements.Count == 0)
            {
                return;
            }

            GameObject defaultButton = null;

            if (CurrentDispenserFillingData != null)
            {
                foreach (var element in VisibleElements)
                {
                    if (element.LooseProductDispenserData.ID == CurrentDispenserFillingData.ID)
                    {
                        defaultButton = element.gameObject;
                    }
                }
            }

            if (CurrentDispenserFillingData == null || defaultButton == null)
            {
                defaultButton = VisibleElements[0].gameObject;
            }

            contentElementsButtonGroup.InitDynamically(VisibleElements.Select(x => x.gameObject).ToList(), defaultButton, true, HandleSelectElement);
        }

        protected override void HandleSelectElement()
        {
            base.HandleSelectElement();
            SelectedElement = contentElementsButtonGroup.SelectedItem.GetComponent<DispenserSetupElementBase>();
            SelectedFilling = SelectedElement.LooseProductDispenserData;
        }

        private void HandleBuyOrSetupNewFilling()
        {
            if (VisibleElements.Count == 0)
            {
                return;
            }

            if (SelectedElement.IsUnlocked)
            {
                SetNewDispenserFillingCallback.Invoke(SelectedFilling.ID);
                CloseWindow();
            }
            else if (PlayerStats.Me.Cash >= SelectedElement.Price)
            {
                ProductsManager.Me.UnlockProduct(SelectedFilling.ID, false);
                // The price is passed as a negative amount under the PRODUCTS cash type.
                PlayerStats.Me.ChangeCash(-SelectedElement.Price, PlayerStats.CashType.PRODUCTS);
                RefreshAfterPurchase();
            }
        }

        protected override void HandleOnSearchboxValueChanged(string newValue)
        {
            // Both lists get the filter, so switching tabs keeps the search. Only the active list
            // rebuilds now.
            toppingView.ApplySearchFilter(newValue);
            dustingView.ApplySearchFilter(newValue);
            base.HandleOnSearchboxValueChanged(newValue);
        }
    }
}
