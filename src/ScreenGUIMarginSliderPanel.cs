/*
 * Slider panel whose Start and UpdateMargin both throw a deprecation exception, so the component
 * fails as soon as its scene starts and any call to UpdateMargin fails too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenGUIMarginSliderPanel : MonoBehaviour
{
    [SerializeField]
    Color[] textColors;

    [SerializeField]
    Sprite[] fillSprites;

    [SerializeField]
    Sprite[] handleSprites;

    [SerializeField]
    private Slider marginSlider;

    [SerializeField]
    private Text expectationText;

    [SerializeField]
    private Text percentText;

    [SerializeField]
    private Image sliderFill;

    [SerializeField]
    private Image sliderHandle;

    /// <summary>
    /// Maps levels 0 to 3 to localization keys for low through very high expectation text.
    /// </summary>
    private Dictionary<int, string> expectationLocalizationKeys = new Dictionary<int, string>
    {
        { 0, "res_info_expectation_low" },
        { 1, "res_info_expectation_medium" },
        { 2, "res_info_expectation_high" },
        { 3, "res_info_expectation_veryhigh" }
    };

    private void Start()
    {
        throw new System.Exception("Deprecated. Do not use this script.");
    }

    public void UpdateMargin(float value)
    {
        throw new System.Exception("Deprecated. Do not use this script.");
    }
}
