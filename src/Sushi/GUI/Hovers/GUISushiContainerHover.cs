/*
 * Shows a hover window that lists a container's contents. Show activates the window, stores the
 * container, frees all pooled rows, sets the header from the container, and builds row data
 * through SushiContainerHoverHelpers.GetRowDatas in stacked or unstacked mode. It then fills rows
 * and waits until the end of the frame to size the scroll area and fade the window in. Each frame
 * Update passes scroll input, offers a show more/less toggle when the container has stackable
 * entries, and asks the kitchen hover window to hide this one when the pointer leaves containers.
 * Hide clears the state and cancels a pending deferred show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Sushi.GUI.Hovers {
    public class GUISushiContainerHover : GUIObjectHover {
        /// <summary>
        /// The number of rows visible before the list scrolls instead of growing.
        /// </summary>
        [Header("Window size")]
        [Range(1, 10)]
        public int MaxViewportSize;
        [ReadOnly]
        [SerializeField]
        float WindowWidth;
        /// <summary>
        /// Height of the scroll area last computed by the sizing code; it is shown read-only in the
        /// inspector.
        /// </summary>
        [ReadOnly]
        [SerializeField]
        float ContentHeight;
        [ReadOnly]
        [SerializeField]
        float ProductBarWidth;

        [Header("Window data - products")]
        [SerializeField]
        GUISushiContainerHoverListElement productPrefab;
        /// <summary>
        /// Pool of rows. A row with IsFree set is unused and can be refilled; the pool grows in
        /// GetFreeRow.
        /// </summary>
        [SerializeField]
        protected List<GUISushiContainerHoverListElement> spawnedRows;

        [Header("Window management")]
        [SerializeField]
        RectTransform windowTransform;
        [SerializeField]
        RectTransform headerTransform;
        [SerializeField]
        RectTransform headerContent;
        [SerializeField]
        Scrollbar contentScrollbar;
        [SerializeField]
        protected RectTransform scrollRectTransform;
        [SerializeField]
        protected RectTransform contentTransform;
        [SerializeField]
        VerticalLayoutGroup contentLayoutGroup;
        [SerializeField]
        float scrollSpeed = 7f;
        [SerializeField]
        CanvasGroup myCanvas;

        [Header("Content info management")]
        [ReadOnly]
        public Container HoveredContainer;
        [SerializeField]
        TextMeshProUGUI headerText;
        [SerializeField]
        Image headerIcon;

        /// <summary>
        /// Starts in stacked mode. Because the field is kept across Show calls, the chosen mode
        /// persists between hovers.
        /// </summary>
        bool showStacked = true;

        RectTransform myRect;
        /// <summary>
        /// The pending end-of-frame sizing started by Show, kept so that Hide can stop it.
        /// </summary>
        Coroutine showRoutine;

        /// <summary>
        /// Uses the first visible row's height and treats every row as that height; returns 0 when
        /// no row is in use.
        /// </summary>
        float ProductHeight {
            get {
                if (VisibleProducts.Count == 0) {
                    return 0f;
                }
                return (VisibleProducts[0].transform as RectTransform)!.sizeDelta.y;
            }
        }
        float ViewportHeight {
            get {
                // For example, 5 rows of 40 with spacing 4 and padding 8 top and 8 bottom gives
                // 200 + 16 + 16 = 232.
                return (MaxViewportSize * ProductHeight) + ((MaxViewportSize - 1) * contentLayoutGroup.spacing) + contentLayoutGroup.padding.top + contentLayoutGroup.padding.bottom;
            }
        }

        /// <summary>
        /// Builds a new list of the in-use rows on each access.
        /// </summary>
        List<GUISushiContainerHoverListElement> VisibleProducts => spawnedRows.Where(x => !x.IsFree).ToList();
        /// <summary>
        /// True while the current context relation has an update strategy named
        /// PipetteContextStrategy or PipetteSkewerStrategy; TryStartHiding then leaves the window
        /// open.
        /// </summary>
        public override bool ShouldForceVisible {
            get {
                if (ContextStrategyController.Me.CurrentContextRelation != null) {
                    IEnumerable<ContextStrategies> keyword = from x in ContextStrategyController.Me.CurrentContextRelation.UpdateStrategies
                                                             where x.Name.Equals("PipetteContextStrategy") || x.Name.Equals("PipetteSkewerStrategy")
                                                             select x;

                    if (keyword.FirstOrDefault() != null)
                        return true;
                }

                return false;
            }
        }

        bool ShowStacked {
            get => showStacked;
            set {
                // The list is rebuilt only on an actual change of mode.
                if (showStacked != value) {
                    showStacked = value;
                    RefreshView();
                }
            }
        }

        void Start() {
            // Cached here and used by Show's deferred callback.
            myRect = GetComponent<RectTransform>();
        }

        protected override void Update() {
            base.Update();

            if (contentScrollbar.isActiveAndEnabled)
                FakeCanvasPointer.ControlVerticalScroll(contentScrollbar, scrollSpeed);

            // The hint and toggle are offered only for a set container that has recursive movables
            // and at least one stackable entry.
            if (HoveredContainer != null && HoveredContainer.MovablesRecursive.Count > 0 && SushiContainerHoverHelpers.ContainsStackableEntries(HoveredContainer)) {
                ShowShowLessOrMoreHint();
                HandleHoverContentInput(() => {
                    // Flipping the property runs its setter, which rebuilds the list through
                    // RefreshView.
                    ShowStacked = !ShowStacked;
                });
            }

            if (ShouldHideHover())
                TryStartHiding();
        }

        void ShowShowLessOrMoreHint() {
            // The hint names the other mode: while stacked it offers show more, while unstacked
            // show less.
            string localizationId = ShowStacked ? "DLC_Pizza_hover_show_more" : "DLC_Pizza_hover_show_less";

            // The hint is attached to the shoulder button with a joystick, otherwise to the
            // pick-mode binding.
            if (Game.Input.JoystickControl)
                Game.Input.LeftShoulderButton.ShowUIHint(localizationId);
            else
                Game.Input.ChangePickMode.ShowUIHint(localizationId);
        }

        bool ShouldHideHover() {
            Clickable hoverClickable = Game.KitchenServices.KitchenInput.hoveredClickable;

            // Stand containers never hide the window from here.
            if (HoveredContainer is StandContainer)
                return false;

            // Because && binds tighter than ||, this hides either when no container is set and
            // clicks are locked, or when a container is set but the hovered clickable is neither a
            // Container nor a Skewer.
            return HoveredContainer == null && Game.KitchenServices.KitchenInput.ClickLocked 
                   || HoveredContainer != null && !(hoverClickable is Container) && !(hoverClickable is Skewer);
        }

        void UpdateWindowSize() {
            ContentHeight = 0f;

            // For example, with MaxViewportSize 5, 3 rows use the content's own height, while 8
            // rows are capped at ViewportHeight and scroll.
            ContentHeight = VisibleProducts.Count < MaxViewportSize ? contentTransform.sizeDelta.y : ViewportHeight;

            scrollRectTransform.sizeDelta = new Vector2(scrollRectTransform.sizeDelta.x, ContentHeight);
            // The scroll position is reset on each resize.
            contentScrollbar.value = 1f;
        }

        void UpdateContainerInfo(Container container) {
            // The header text is localized from the key "container_" followed by the container id.
            headerText.text = Localization.Get("container_" + container.id);

            PresentationUtils.GetIcon(container, out Sprite icon, out _);
            headerIcon.sprite = icon;
        }

        public void Show(Container container) {
            gameObject.SetActive(true);

            HoveredContainer = container;

            ClearWindow();
            UpdateContainerInfo(container);

            var rowDatas = SushiContainerHoverHelpers.GetRowDatas(container, ShowStacked);

            ShowRows(rowDatas);

            // The scroll area is hidden when no row is in use.
            scrollRectTransform.gameObject.SetActive(ShouldContentBeActive());

            // Sizing waits for the end of the frame so the layout has updated contentTransform's
            // height from the new rows. Alpha goes to 1 only then, so the window appears already
            // sized. The x offset is reset, and a held Pipette adds its own hover next to this
            // one.
            showRoutine = Game.Coroutines.StartWaitForEndOfFrame(
                () => {
                    UpdateWindowSize();
                    myCanvas.alpha = 1f;
                    showRoutine = null;

                    myRect.anchoredPosition = new Vector2(0f, myRect.anchoredPosition.y);

                    if (Player.Me.ActiveMovable is Pipette p) {
                        GUIKitchen.Me.hoverWindow.ShowAdditive(p, transform);
                    }
                }
            );
        }

        bool ShouldContentBeActive() {
            // For an empty pool the Count check alone returns false.
            return spawnedRows.Count > 0 && spawnedRows.Any(x => !x.IsFree);
        }

        void TryStartHiding() {
            // Pipette contexts keep the window open.
            if (ShouldForceVisible)
                return;

            GUIKitchen.Me.hoverWindow.Hide(HoveredContainer);
        }

        public override void Hide() {
            if (IsShown) {
                base.Hide();
                HoveredContainer = null;
                ClearWindow();
                myCanvas.alpha = 0f;

                // Stopping the pending sizing keeps it from setting alpha back to 1 after the
                // window was hidden.
                if (showRoutine != null) {
                    Game.Coroutines.StopCoroutine(showRoutine);
                    showRoutine = null;
                }
            }
        }

        void RefreshView() {
            ClearWindow();

            // Only reached from the ShowStacked setter in Update, which runs while
            // HoveredContainer is set.
            var rowDatas = SushiContainerHoverHelpers.GetRowDatas(HoveredContainer, ShowStacked);

            ShowRows(rowDatas);

            Game.Coroutines.StartWaitForEndOfFrame(
                () => {
                    ContentHeight = VisibleProducts.Count < MaxViewportSize ? contentTransform.sizeDelta.y : ViewportHeight;

                    scrollRectTransform.sizeDelta = new Vector2(scrollRectTransform.sizeDelta.x, ContentHeight);
                    contentScrollbar.value = 1f;

                    UpdateWindowSize();
                }
            );
        }

        void ClearWindow() {

            foreach (GUISushiContainerHoverListElement element in spawnedRows) {
                element.IsFree = true;
            }
        }

        void ShowRows(List<SushiContainerHoverRowData> rowDatas) {
            foreach (SushiContainerHoverRowData rowData in rowDatas) {
                GUISushiContainerHoverListElement row = GetFreeRow();
                row.Fill(rowData);
            }
        }

        GUISushiContainerHoverListElement GetFreeRow() {
            GUISushiContainerHoverListElement instance = spawnedRows.FirstOrDefault(x => x.IsFree);
            // Unity's bool conversion is false both for null and for a destroyed row.
            if (instance)
                return instance;

            instance = Instantiate(productPrefab);
            instance.IsFree = true;
            spawnedRows.Add(instance);
            // Passing false keeps the prefab's local layout values rather than its world position.
            instance.transform.SetParent(contentTransform, false);

            return instance;
        }
    }
}
