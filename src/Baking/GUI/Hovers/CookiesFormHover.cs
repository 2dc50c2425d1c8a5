/*
 * Hover window for a dummy baking form. Show stores the form, frees rows, sets the header from the
 * form's id and icon, switches the background and shadow by visible row count, and passes combined
 * cake info to cakeInfo. Update scrolls and hides the window once the stored form reference is
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;

namespace Baking.GUI.Hovers
{
    /// <summary>
    /// Used for hovering over baking forms
    /// </summary>
    public class CookiesFormHover : GUIObjectHover
    {
        [SerializeField]
        private AutoLocalizedTextMeshProUGUI headerText;

        [SerializeField]
        private Image headerIcon;

        [SerializeField]
        private Scrollbar scrollbar;

        [SerializeField]
        private float scrollSpeed = 10f;

        [SerializeField]
        private BakingFormHoverCakeInfo cakeInfo;

        [SerializeField]
        private Image headerShadow;

        [SerializeField]
        private Image contentBackground;

        private List<GUIHoverWindowElement> VisibleProducts => spawnedProducts.Where(x => !x.IsFree).ToList();

        private List<GUIHoverWindowElement> spawnedProducts = new List<GUIHoverWindowElement>();

        private DummyBakingForm HoveredForm;

        protected override void Update()
        {
            base.Update();

            if (scrollbar.isActiveAndEnabled)
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, false, true);

            if (HoveredForm == null)
                Hide();
        }

        private void UpdateBakingFormInfo(DummyBakingForm bakingForm)
        {
            headerText.text = "dummy_" + bakingForm.id;
            headerIcon.sprite = bakingForm.Icon;
        }

        /// <summary>
        /// Uses the first dough slot that has a cake as the reference. A time or temperature is
        /// passed only when every cake shares it; otherwise 0 is passed so the info panel hides
        /// that label. For example, cakes at 180 and 200 degrees, both 600 seconds, show only 10
        /// minutes. The slice argument is the count of filled slots: 3 slots with 2 cakes gives 2.
        /// </summary>
        private void HandleBakingForm(DummyBakingForm bakingForm)
        {
            var firstCake = bakingForm?.DoughSlots
                .Where(x => x.CurrentCake != null).ToList()
                .FirstOrDefault()?.CurrentCake;
            if (firstCake != null)
            {
                //check if cakes have the same temp and time

                var cakes = bakingForm.DoughSlots
                    .Where(x => x?.CurrentCake != null).ToList();

                var sameTemp = cakes.All(x =>
                    x.CurrentCake.BakingParameters.PreferredCelsiusTemperature ==
                    firstCake.BakingParameters.PreferredCelsiusTemperature);
                var sameTime = cakes.All(x =>
                    x.CurrentCake.BakingParameters.PreferredSecondsTime ==
                    firstCake.BakingParameters.PreferredSecondsTime);

                cakeInfo.Show(sameTime ? firstCake.BakingParameters.PreferredSecondsTime : 0,
                    sameTemp ? firstCake.BakingParameters.PreferredCelsiusTemperature : 0,
                    bakingForm.DoughSlots.Count(x => x?.CurrentCake != null));
                return;
            }

            cakeInfo.Hide();
        }

        /// <summary>
        /// The header and info are rebuilt on every Show, and rows are freed before the visible
        /// count is read.
        /// </summary>
        public void Show(DummyBakingForm bakingForm)
        {
            gameObject.SetActive(true);
            HoveredForm = bakingForm;
            ClearWindow();
            UpdateBakingFormInfo(bakingForm);
            contentBackground.gameObject.SetActive(VisibleProducts.Count > 0);
            headerShadow.gameObject.SetActive(VisibleProducts.Count == 0);
            HandleBakingForm(bakingForm);
        }

        /// <summary>
        /// Only acts while shown. Rows are marked free for reuse rather than destroyed.
        /// </summary>
        public override void Hide()
        {
            if (IsShown)
            {
                base.Hide();
                ClearWindow();
            }
        }

        private void ClearWindow()
        {
            foreach (var goTextRow in spawnedProducts) goTextRow.IsFree = true;
        }
    }
}
