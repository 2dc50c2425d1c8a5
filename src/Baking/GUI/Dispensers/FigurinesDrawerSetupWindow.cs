/*
 * Lets the player choose a drawer's figurine bundle. OpenWindow looks up the current bundle,
 * stores the callback, opens the window, shows the list and sets the cursor for the current
 * controller. Each selection records SelectedElement and SelectedFilling. Accept either passes the
 * bundle ID to the callback and closes, or, for a locked bundle, tries to unlock it with bake
 * points through BakingService and refreshes. Search text goes to the list view before the base
 * refresh runs.
 */
using System.Linq;
using CS.GUI;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Baking.GUI.Dispensers
{
    public class FigurinesDrawerSetupWindow : DispenserSetupWindowBase
    {
        [SerializeField, Header("Figurines Drawer Window")]
        private FigurinesDrawerListView figurinesView;

        private FigurinesBundleData CurrentDrawerFillingData { get; set; }
        private System.Action<int> SetNewDrawerFillingCallback { get; set; }

        public FigurinesBundleData SelectedFilling { get; private set; }
        public DispenserSetupElementBase SelectedElement { get; private set; }

        /// <summary>
        /// If bundleID matches no bundle, CurrentDrawerFillingData is null and the first element is
        /// preselected.
        /// </summary>
        public void OpenWindow(int bundleID, System.Action<int> figurinesBundleSelectedCallback)
        {
            Initialize();
            CurrentDrawerFillingData = Game.Configurations.Baking.DecorationItems.FindFigurinesBundleData(bundleID);
            SetNewDrawerFillingCallback = figurinesBundleSelectedCallback;
            base.OpenWindow();
            ShowFigurines();
            OnControllerChanged(Game.Input.CurrentControllerType);
        }

        protected override void Update()
        {
            base.Update();
        }

        protected override void InitializeView()
        {
            base.InitializeView();

            acceptButton?.onClick.AddListener(HandleBuyOrSetupNewFilling);
        }

        protected override void RefreshView()
        {
            RefreshFigurinesView();
        }

        private void ShowFigurines(bool clickOnSelectedElement = true)
        {
            figurinesView.Show();
            VisibleElements = figurinesView.VisibleElements.ToList();
            SetupContentElementsInButtonGroup();
            // Navigation setup is deferred to the end of the frame.
            Game.Coroutines.StartWaitForEndOfFrame(() => SetupNavigation(clickOnSelectedElement));
        }

        private void RefreshFigurinesView()
        {
            // Passes false, so a refresh after searching does not move the EventSystem selection.
            ShowFigurines(false);
        }

        /// <summary>
        /// Preselects the element whose bundle matches the drawer's current one. For example, with
        /// current ID 5 and listed IDs 2, 5, 7, the second element is chosen. If search hides 5,
        /// the first element is chosen.
        /// </summary>
        protected override void SetupContentElementsInButtonGroup()
        {
            if (VisibleElements.Count == 0)
            {
                return;
            }

            GameObject defaultButton = null;

            if (CurrentDrawerFillingData != null)
            {
                foreach (var element in VisibleElements)
                {
                    if (element.FigurinesBundleData.ID == CurrentDrawerFillingData.ID)
                    {
                        defaultButton = element.gameObject;
                    }
                }
            }

            if (CurrentDrawerFillingData == null || defaultButton == null)
            {
                defaultButton = VisibleElements[0].gameObject;
            }

            contentElementsButtonGroup.InitDynamically(VisibleElements.Select(x => x.gameObject).ToList(), defaultButton, true, HandleSelectElement);
        }

        protected override void HandleSelectElement()
        {
            base.HandleSelectElement();
            // Read right away from the group, while the base method schedules navigation for the
            // next frame.
            SelectedElement = contentElementsButtonGroup.SelectedItem.GetComponent<DispenserSetupElementBase>();
            SelectedFilling = SelectedElement.FigurinesBundleData;
        }

        private void HandleBuyOrSetupNewFilling()
        {
            if (VisibleElements.Count == 0)
            {
                return;
            }

            // A locked bundle without enough bake points leaves everything unchanged.
            if (SelectedElement.IsUnlocked)
            {
                SetNewDrawerFillingCallback.Invoke(SelectedFilling.ID);
                CloseWindow();
            }
            else
            {
                var bakingService = Game.Services.GetService<BakingService>();
                if (bakingService.ContentUnlock.HasEnoughBakePointsToUnlock(ContentUnlockType.FigurinesBundle, SelectedFilling.ID))
                {
                    bakingService.ContentUnlock.UnlockForBakePoints(ContentUnlockType.FigurinesBundle, SelectedFilling.ID);
                    RefreshAfterPurchase();
                }
            }
        }

        protected override void HandleOnSearchboxValueChanged(string newValue)
        {
            // The filter is applied first, so the base refresh rebuilds the list with the new
            // text.
            figurinesView.ApplySearchFilter(newValue);
            base.HandleOnSearchboxValueChanged(newValue);
        }
    }
}
