/*
 * Switches a header between one-line and multi-line layouts every frame, each in a variant with
 * and without the thermal bar. The bar counts as shown when its canvas alpha is not about 0, and
 * as hidden when there is no canvas group. When the main text wraps, the character count and rect
 * size are recorded, the multi-line preset is applied, auto-size is turned off and the font drops
 * to its minimum size. It returns to one line only when the text or rect size has changed since
 * that recording and the text fits on one line; that step turns auto-size back on. Optional
 * references left null are skipped.
 */
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI.Hovers {
    /// <summary>
    /// Quite specific. Handles when's there's too much text and it gets overlaped by thermal thingy.
    /// </summary>
    public class GUISushiCustomHeaderOverflowHandler : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI mainTextUGUI;
        [SerializeField]
        LayoutElement mainLayoutElement;

        [SerializeField, CanBeNull]
        CanvasGroup thermalBarCanvasGroup;
        [SerializeField, CanBeNull]
        RectTransform thermalBarRootTransform;

        [SerializeField, CanBeNull]
        TextMeshProUGUI secondaryTextUGUI;
        [SerializeField, CanBeNull]
        LayoutElement secondaryLayoutElement;

        [Header("States")]
        [SerializeField]
        LayoutSettings oneLineWithThermalBar;
        [SerializeField]
        LayoutSettings oneLineWithoutThermalBar;
        [SerializeField]
        LayoutSettings multipleLinesWithThermalBar;
        [SerializeField]
        LayoutSettings multipleLinesWithoutThermalBar;

        /// <summary>
        /// -1 never equals a real character count, so before any wrap the one-line setup is allowed
        /// to run.
        /// </summary>
        int numCharsWhenTextHitMultipleLines = -1;
        Vector2 mainTextSizeWhenTextHitMultipleLines = Vector2.zero;

        void Update() {

            var thermalBarAlpha = GetThermalBarAlpha();
            bool thermalBarShown = !Mathf.Approximately(thermalBarAlpha, 0);
            int lineCount = mainTextUGUI.textInfo.lineCount;

            // While the text wraps, the snapshot is refreshed each frame together with the
            // multi-line preset.
            if (lineCount > 1) {
                numCharsWhenTextHitMultipleLines = mainTextUGUI.textInfo.characterCount;
                mainTextSizeWhenTextHitMultipleLines = (mainTextUGUI.transform as RectTransform)!.rect.size;

                ApplyLayoutSettings(thermalBarShown ? multipleLinesWithThermalBar : multipleLinesWithoutThermalBar);

                DoAdditionalMultipleLineSetup();
            }

            // Requiring a change since the snapshot means that a line count that fell to one only
            // because the multi-line setup shrank the font does not by itself switch back.
            if (ShouldTryToSetupForOneLine() && lineCount <= 1) {

                ApplyLayoutSettings(thermalBarShown ? oneLineWithThermalBar : oneLineWithoutThermalBar);

                DoAdditionalSingleLineSetup();
            }
        }

        float GetThermalBarAlpha() {
            if (thermalBarCanvasGroup != null)
                return thermalBarCanvasGroup.alpha;
            return 0f;
        }

        bool ShouldTryToSetupForOneLine() {
            // Any edit to the text invalidates the snapshot taken when it wrapped.
            bool hasCharCountChanged = numCharsWhenTextHitMultipleLines != mainTextUGUI.textInfo.characterCount;

            if (hasCharCountChanged)
                return true;

            return mainTextSizeWhenTextHitMultipleLines != (mainTextUGUI.transform as RectTransform)!.rect.size;
        }

        void ApplyLayoutSettings(LayoutSettings settings)
        {
            mainTextUGUI.alignment = settings.TextAlignment;
            mainTextUGUI.margin = settings.TextMargin;

            // Each optional reference is written only when it is assigned.
            if (mainLayoutElement != null) {

                mainLayoutElement.preferredHeight = settings.LayoutElementPreferredHeight;
            }

            if (thermalBarRootTransform != null) {

                thermalBarRootTransform.anchoredPosition = new Vector2(
                    thermalBarRootTransform.anchoredPosition.x,
                    settings.ThermalBarPositionY
                );
            }

            if (secondaryTextUGUI != null) {

                secondaryTextUGUI.alignment = settings.SecondaryTextAlignment;
            }

            if (secondaryLayoutElement != null) {

                secondaryLayoutElement.preferredHeight = settings.SecondaryTextPreferredHeight;
            }
        }

        void DoAdditionalSingleLineSetup() {
            mainTextUGUI.autoSizeTextContainer = true;
        }

        void DoAdditionalMultipleLineSetup() {
            mainTextUGUI.autoSizeTextContainer = false;
            // The smallest allowed font is used for the multi-line layout, which gives the most
            // text per line.
            mainTextUGUI.fontSize = mainTextUGUI.fontSizeMin;
        }

        /// <summary>
        /// One layout preset set in the inspector; the getters only read it.
        /// </summary>
        [System.Serializable]
        class LayoutSettings
        {

            [SerializeField]
            int layoutElementPreferredHeight;
            [SerializeField]
            float thermalBarPositionY;

            [SerializeField]
            Vector4 textMargin;
            [SerializeField]
            TextAlignmentOptions textAlignment;

            [SerializeField]
            int secondaryTextPreferredHeight;
            [SerializeField]
            TextAlignmentOptions secondaryTextAlignment;

            public float ThermalBarPositionY => thermalBarPositionY;
            public Vector4 TextMargin => textMargin;
            public TextAlignmentOptions TextAlignment => textAlignment;
            public int LayoutElementPreferredHeight => layoutElementPreferredHeight;
            public int SecondaryTextPreferredHeight => secondaryTextPreferredHeight;
            public TextAlignmentOptions SecondaryTextAlignment => secondaryTextAlignment;
        }
    }
}
