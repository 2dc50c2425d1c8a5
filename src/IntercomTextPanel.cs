/*
 * Panel for intercom messages. It swaps its background between the stylesheet's single-line and
 * multi-line sprites and shows an optional skip tooltip, which is hidden at Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntercomTextPanel : MonoBehaviour
{
    public AutoLocalizedTextMeshProUGUI label;
    public CanvasGroup canvasGroup;
    public IntercomStylesheet stylesheet;
    public Image background;

    [SerializeField]
    private TMPPack skipMessageTooltipTmp;

    private void Awake()
    {
        skipMessageTooltipTmp?.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Checks the label's TextLocID for a newline every frame, and assigns a sprite only when
        // it differs from the current one.
        var hasMoreLines = label.TextLocID.Split('\n').Length > 1;

        if (hasMoreLines && background.sprite != stylesheet.multilineBackground)
        {
            background.sprite = stylesheet.multilineBackground;
        }
        else if (!hasMoreLines && background.sprite != stylesheet.singlelineBackground)
        {
            background.sprite = stylesheet.singlelineBackground;
        }
    }

    public void SetText(string text)
    {
        label.text = text;
    }

    public void SetTooltipActive(bool isActive)
    {
        if (skipMessageTooltipTmp != null)
        {
            skipMessageTooltipTmp.gameObject.SetActive(isActive);
        }
    }

    public void SetTooltipText(string textID)
    {
        if (skipMessageTooltipTmp != null)
        {
            // The ID is localized and passed through LocalizationHelpers.GetTextFilledWithSprites
            // before being set on the tooltip.
            skipMessageTooltipTmp?.SetTextID(LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(textID)));
        }
    }
}
