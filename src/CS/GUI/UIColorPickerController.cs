/*
 * HSV colour picker whose hue, saturation and value sliders produce an RGB colour that is shown in
 * an image and raised through ColorChanged. Slider changes run from slider to colour through
 * UpdateBySliders, then retint the saturation material and the value slider. SetColor runs the
 * other way, from colour to slider positions.
 */
namespace CS.GUI {
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIColorPickerController : MonoBehaviour
{
    public event Action<Color> ColorChanged;

    [SerializeField] private Slider hueSlider;
    [SerializeField] private Slider saturationSlider;
    [SerializeField] private Slider valueSlider;
    [SerializeField] private Image selectedColorImage;
    [SerializeField] private Image saturationSliderImage;
    [SerializeField] private Image valueSliderImage;

    public Color SelectedColor { get; private set; }

    private Material SaturationMaterialInstance { get; set; }

    public void SetColor(Color color)
    {
        UpdateSelectedColor(color);
        // After Awake these assignments fire the slider listeners one by one, so the colour is
        // rebuilt from the sliders in between.
        UpdateSlidersPositions();
    }

    protected virtual void Awake()
    {
        SaturationMaterialInstance = saturationSliderImage.material;

        // White is set and the sliders are positioned before the listeners are added, so setup
        // runs no slider handler.
        SetColor(Color.white);
        UpdateSlidersPositions();
        UpdateSlidersVisuals();

        valueSlider.onValueChanged.AddListener(HandleOnSliderValueChanged);
        saturationSlider.onValueChanged.AddListener(HandleOnSliderValueChanged);
        hueSlider.onValueChanged.AddListener(HandleOnSliderValueChanged);
    }

    private void HandleOnSliderValueChanged(float newValue)
    {
        UpdateBySliders();
        UpdateSlidersVisuals();
    }

    private void UpdateBySliders()
    {
        var hue = hueSlider.value;
        var saturation = saturationSlider.value;
        var value = valueSlider.value;

        var rgb = Color.HSVToRGB(hue, saturation, value);

        UpdateSelectedColor(rgb);
    }

    private void UpdateSelectedColor(Color newColor)
    {
        SelectedColor = newColor;
        selectedColorImage.color = SelectedColor;
        ColorChanged?.Invoke(SelectedColor);
    }

    private void UpdateSlidersPositions()
    {
        // White converts to hue 0, saturation 0 and value 1.
        Color.RGBToHSV(SelectedColor, out float hue, out float saturation, out float value);

        hueSlider.value = hue;
        saturationSlider.value = saturation;
        valueSlider.value = value;
    }

    private void UpdateSlidersVisuals()
    {
        // The pure hue at full saturation and value tints the value slider; the saturation
        // material gets the hue with value fixed at 1.
        var selectedHueColor = Color.HSVToRGB(hueSlider.value, 1, 1);

        SaturationMaterialInstance.SetFloat("_Hue", hueSlider.value);
        SaturationMaterialInstance.SetFloat("_Value", 1);

        valueSliderImage.color = selectedHueColor;
    }
}
}
