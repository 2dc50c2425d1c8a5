/*
 * Shows a hover window for a rice cooker. Show stores the cooker, subscribes to its cooked,
 * emptied and cook-began events, activates the window and rebuilds it; Hide removes those
 * subscriptions again. A rebuild frees every row, recolours the on/off image, fills the
 * cooked-rice element if the cooker holds cooked rice, and fills one pooled row per current
 * ingredient. It then hides the content root when nothing was filled and refits the height. Update
 * passes scroll input to the scrollbar while the scrollbar is active.
 */
using System.Collections.Generic;
using CS.GUI;
using CS.GUI.Utils;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Sushi.GUI.Hovers {
    public class GUIRiceCookerHover : GUIObjectHover {
        [SerializeField]
        GUISushiContainerHoverListElement listElementPrefab;
        [SerializeField]
        RectTransform contentTransform;
        [SerializeField]
        Scrollbar scrollbar;
        [SerializeField]
        GameObject contentRoot;

        [SerializeField]
        GUISushiContainerHoverListElement cookedRiceElement;

        [SerializeField]
        Image onOffImage;
        [SerializeField]
        Color onColor;
        [SerializeField]
        Color offColor;

        [SerializeField]
        float scrollSpeed = 10f;

        [SerializeField]
        FitHeightToContentUpToSize heightFitter;

        /// <summary>
        /// Pool of ingredient rows created under contentTransform; it only grows, and rows are
        /// reused through their IsFree flag instead of being destroyed.
        /// </summary>
        readonly List<GUISushiContainerHoverListElement> listElements = new List<GUISushiContainerHoverListElement>();
        /// <summary>
        /// Set by Show and read by every refresh, so Show must run before any event handler or
        /// Refresh.
        /// </summary>
        RiceCooker riceCooker;

        protected override void Update() {
            base.Update();

            if (scrollbar.isActiveAndEnabled)
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed);
        }

        public virtual void Show(RiceCooker riceCooker) {
            this.riceCooker = riceCooker;

            // These three subscriptions are paired with the removals in Hide.
            riceCooker.RiceCooked += OnRiceCooked;
            riceCooker.Emptied += OnRiceCookerEmptied;
            riceCooker.CookRiceBegan += OnCookRiceBegan;

            gameObject.SetActive(true);

            Refresh();
        }

        /// <summary>
        /// Starting to cook only changes the running state, so only the icon is recoloured, not the
        /// whole list.
        /// </summary>
        void OnCookRiceBegan() {
            RefreshOnOffIcon();
        }

        void OnRiceCookerEmptied() {
            Refresh();
        }

        /// <summary>
        /// The event arguments are ignored; Refresh reads the current state back from the cooker.
        /// </summary>
        void OnRiceCooked(int cookedRiceId, float cookedQuantity) {
            Refresh();
        }

        void Refresh() {
            // Frees every row first so the setup steps below can reuse them; Fill asserts that a
            // row is free before filling it.
            ClearWindow();

            RefreshOnOffIcon();
            SetupCookedRiceInfoIfNeeded();
            SetupRowsForContents(out int numberRowsFilled);

            // For example, a cooker with no ingredients and no cooked rice fills 0 rows and leaves
            // the cooked element free, so the content root is hidden.
            bool shouldContentBeShown = (numberRowsFilled > 0) || (!cookedRiceElement.IsFree);
            contentRoot.SetActive(shouldContentBeShown);

            // Refitted last, after all rows and the content root have their final state.
            heightFitter.Fit();
        }

        void RefreshOnOffIcon() {
            onOffImage.color = riceCooker.IsRunning ? onColor : offColor;
        }

        void ClearWindow() {
            cookedRiceElement.IsFree = true;
            foreach (GUISushiContainerHoverListElement listElement in listElements) {
                listElement.IsFree = true;
            }
        }

        void SetupCookedRiceInfoIfNeeded() {
            if (riceCooker.HasCookedRice) {
                if (cookedRiceElement.IsFree) {
                    ProductGroup group = ProductsManager.Me.GetProductGroup(riceCooker.CurrentCookedRiceId);
                    // The cooker's quantity is scaled by 0.001 to the kilograms Fill expects, so
                    // 250 becomes 0.25.
                    cookedRiceElement.Fill(group, riceCooker.CurrentCookedRiceQuantity * 0.001f);
                }
            }
            else {
                cookedRiceElement.IsFree = true;
            }
        }

        void SetupRowsForContents(out int numberRowsFilled) {
            numberRowsFilled = 0;

            // A fresh dictionary on each refresh, filled by the cooker with product ID to weight
            // entries.
            Dictionary<int, float> ingredients = new Dictionary<int, float>();
            riceCooker.GetCurrentIngredients(ingredients);

            // One row per entry. The order follows the dictionary's enumeration.
            foreach ((int key, float value) in ingredients) {
                (int productID, float weight) = (key, value);

                ProductGroup group = ProductsManager.Me.GetProductGroup(productID);
                GUISushiContainerHoverListElement row = GetRowInstance();
                row.Fill(group, weight * 0.001f);

                ++numberRowsFilled;
            }
        }

        GUISushiContainerHoverListElement GetRowInstance() {
            // The first free row is reused; a new one is created only when every row is in use.
            GUISushiContainerHoverListElement instance = listElements.Find(x => x.IsFree);
            if (instance != null)
                return instance;

            // The new row is parented under the content and marked free so that the Fill that
            // follows passes its assert.
            instance = Instantiate(listElementPrefab, contentTransform);
            instance.IsFree = true;
            listElements.Add(instance);

            return instance;
        }

        public override void Hide() {
            // The guard keeps event handlers from being removed when the window is not shown.
            if (IsShown) {
                riceCooker.RiceCooked -= OnRiceCooked;
                riceCooker.Emptied -= OnRiceCookerEmptied;
                riceCooker.CookRiceBegan -= OnCookRiceBegan;

                base.Hide();
            }
        }
    }
}
