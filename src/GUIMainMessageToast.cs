/*
 * Fills a toast from a configuration cell and shows its header, optional label, tinted icons and
 * background sprite. It also exposes its RectTransform, LayoutElement, placeholder and CanvasGroup
 * to whatever lays out and animates the toasts. The RectTransform and LayoutElement are fetched
 * only inside SetData. Because of that, SetData must run before those properties or
 * ToastPositionDelta are used.
 */
using System.Collections.Generic;
using Shelter.Mutants;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

public class GUIMainMessageToast : MonoBehaviour
{
    [SerializeField]
    private AutoLocalizedTextMeshProUGUI headerText;

    [SerializeField]
    private AutoLocalizedTextMeshProUGUI labelText;

    [SerializeField]
    private List<Image> icons;

    [SerializeField]
    private Image panelBackground;

    [SerializeField]
    private GameObject labelTextGameObject;

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private LayoutElement placeholder;

    private RectTransform rectTransform;

    private LayoutElement layoutElement;

    public RectTransform RectTransform => rectTransform;

    public LayoutElement LayoutElement => layoutElement;

    public LayoutElement Placeholder => placeholder;

    public CanvasGroup CanvasGroup => canvasGroup;

    public void SetData(Configuration.ShelterMainMessageToastsConfigurationNode.ToastDataCell desiredCell)
    {
        // A null cell logs an error and returns before any component is cached or any text is set.
        if (desiredCell.IsNull()) { Debug.LogError("Data cell was not found, early return"); return; }

        rectTransform = GetComponent<RectTransform>();
        layoutElement = GetComponent<LayoutElement>();

        headerText.text = desiredCell.HeaderData.LocalizationString;
        headerText.color = desiredCell.HeaderData.DesiredColor;

        // An empty label key hides the whole label object, so a toast can show only its header.
        if (desiredCell.LabelData.LocalizationString.IsNullOrEmpty())
        {
            labelTextGameObject.SetActive(false);
        }
        else
        {
            labelTextGameObject.SetActive(true);

            labelText.text = desiredCell.LabelData.LocalizationString;
            labelText.color = desiredCell.LabelData.DesiredColor;
        }

        Color iconColor = desiredCell.HeaderData.DesiredColor;
        // Icons use the header color at half its alpha. For example, a header alpha of 1 gives
        // icons an alpha of 0.5.
        iconColor.a /= 2;

        foreach (Image icon in icons)
        {
            icon.color = iconColor;
        }

        panelBackground.sprite = desiredCell.DesiredBackground;
    }

    public void SetData(Configuration.ShelterMainMessageToastsConfigurationNode.ToastDataCell desiredCell, MutantType targetMutant)
    {
        SetData(desiredCell);

        // Adds an underscore and the mutant type name after the label text set above. The suffix
        // is added even when the label object was hidden.
        labelText.text += $"_{targetMutant}";
    }

    /// <summary>
    /// Shifts the toast vertically in world space by the given amount; positive values move it up.
    /// </summary>
    public void ToastPositionDelta(float desiredValue)
    {
        Vector2 currentPos = rectTransform.position;

        currentPos.y += desiredValue;

        rectTransform.position = currentPos;
    }
}
