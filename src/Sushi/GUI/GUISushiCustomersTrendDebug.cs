/*
 * A debug window that plots a customer trend curve. Initialize stores the trend logic and
 * subscribes to its Changed event. Whenever a trend is set, it samples the curve into line points,
 * shows the trend product's icon and name key, and lays out percentage labels up the vertical
 * axis. Update moves an indicator to the current normalized time on the same curve each frame.
 * Deinitialize unsubscribes and drops the logic reference.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Sushi.GUI {

    public class GUISushiCustomersTrendDebug : GUIGenericWindow {
        /// <summary>
        /// Number of samples along the curve; the first sits at time 0 and the last at time 1.
        /// </summary>
        [SerializeField] private int graphPointsResolution;
        /// <summary>
        /// Number of evenly spaced percentage labels running from 0% to 100%.
        /// </summary>
        [SerializeField] private int graphPercentagesResolution;

        [SerializeField] private RectTransform graphAreaTransform;
        [SerializeField] private RectTransform graphPercentagesAreaTransform;
        [SerializeField] private UILineRenderer uiLineRenderer;
        [SerializeField] private RectTransform curveIndicatorObject;

        [SerializeField] private UnityEngine.UI.Image trendProductIcon;
        [SerializeField] private AutoLocalizedTextMeshProUGUI trendProductNameLabel;

        [SerializeField] private TMPro.TMP_Text graphPercentageTemplate;

        /// <summary>
        /// Pool of label instances. CreateGraphPercentages deactivates them all, then reuses
        /// inactive ones before instantiating more.
        /// </summary>
        private List<TMPro.TMP_Text> graphPercentageInstances = new List<TMPro.TMP_Text>();

        private ICustomersTrendLogic customersTrendLogic;

        public void Initialize(ICustomersTrendLogic customersTrendLogic) {
            this.customersTrendLogic = customersTrendLogic;

            customersTrendLogic.Changed += CustomersTrendLogicOnChanged;

            // Draws a trend that is already set, rather than waiting for the next Changed event.
            if (customersTrendLogic.IsTrendSet) {
                Prepare();
            }
        }

        public void Deinitialize() {
            customersTrendLogic.Changed -= CustomersTrendLogicOnChanged;
            customersTrendLogic = null;
        }

        private void CustomersTrendLogicOnChanged() {
            if (customersTrendLogic.IsTrendSet) {
                Prepare();
            }
        }

        protected virtual void Update() {
            var trendNormalizedTime = customersTrendLogic.TrendNormalizedTime;
            float normalizedProgress = customersTrendLogic.TrendCurve.Evaluate(trendNormalizedTime);
            var graphSizeDelta = graphAreaTransform.sizeDelta;
            // The indicator uses the same mapping as the line: x scales time by the graph width
            // and y scales the curve value by its height, so the indicator rides on the drawn
            // line.
            float posX = graphSizeDelta.x * trendNormalizedTime;
            float posY = graphSizeDelta.y * normalizedProgress;

            curveIndicatorObject.anchoredPosition = new Vector2(posX, posY);
        }

        private void Prepare() {
            PrepareCurvePoints();
            UpdateTrendProductInfo();
            CreateGraphPercentages();
        }

        private void PrepareCurvePoints() {
            var curvePoints = new Vector2[graphPointsResolution];
            var graphSizeDelta = graphAreaTransform.sizeDelta;

            var curve = customersTrendLogic.TrendCurve;
            for (int i = 0; i < graphPointsResolution; i++) {
                // Dividing by resolution minus one makes the last sample land on time 1. For
                // example, 5 points give times 0, 0.25, 0.5, 0.75 and 1.
                float normalizedTime = (float) i / (graphPointsResolution - 1);
                float normalizedProgress = curve.Evaluate(normalizedTime);
                float posX = graphSizeDelta.x * normalizedTime;
                float posY = graphSizeDelta.y * normalizedProgress;

                curvePoints[i] = new Vector2(posX, posY);
            }

            uiLineRenderer.Points = curvePoints;
        }

        private void UpdateTrendProductInfo() {
            var productsManager = ProductsManager.Me;
            var productId = customersTrendLogic.TrendProductId;
            trendProductIcon.sprite = productsManager.GetProductGroup(productId).icon;
            trendProductNameLabel.text = productsManager.GetProductNameLocalizationKey(productId);
        }

        private void CreateGraphPercentages() {
            // Hides the whole pool first, so a redraw with fewer labels leaves no stale ones
            // visible.
            graphPercentageInstances.ForEach(x => x.gameObject.SetActive(false));

            var graphSizeDelta = graphPercentagesAreaTransform.sizeDelta;
            for (int i = 0; i < graphPercentagesResolution; i++) {
                // For example, a resolution of 5 yields 0%, 25%, 50%, 75% and 100%, each placed at
                // that fraction of the area height.
                float normalizedPercentage = (float) i / (graphPercentagesResolution - 1);
                float posX = 0;
                float posY = graphSizeDelta.y * normalizedPercentage;

                var graphPercentage = GetGraphPercentageInstance();
                graphPercentage.rectTransform.anchoredPosition = new Vector2(posX, posY);
                graphPercentage.text = $"{Mathf.RoundToInt(normalizedPercentage * 100)}%";
            }
        }

        private TMPro.TMP_Text GetGraphPercentageInstance() {
            // The first inactive pooled label is reused. Only when none is left is a new copy of
            // the template made under the percentages area and added to the pool.
            var inactiveGraphPercentage = graphPercentageInstances.FirstOrDefault(x => !x.gameObject.activeSelf);
            if (inactiveGraphPercentage != null) {
                inactiveGraphPercentage.gameObject.SetActive(true);
            } else {
                inactiveGraphPercentage
                    = Instantiate(graphPercentageTemplate, graphPercentagesAreaTransform);
                inactiveGraphPercentage.gameObject.SetActive(true);
                graphPercentageInstances.Add(inactiveGraphPercentage);
            }

            return inactiveGraphPercentage;
        }
    }
}
