/*
 * A maki station row that adds an amount text to the base row, showing quantity over maximum. The
 * text uses the full-row colour only when the quantity equals the maximum. Fill marks the row as
 * in use, then fills the base info and the amount.
 */
using TMPro;
using UnityEngine;

namespace Sushi.GUI.Hovers
{
public class GUISushiMakiStationHoverListElement : GUISushiHoverListElementBase
{
    private const string FALLBACK_AMOUNT_TEXT_FORMAT = "({0}/{1})";

    [SerializeField]
    private TextMeshProUGUI productInfoTextUGUI;

    [SerializeField]
    private string amountTextFormat = "({0}/{1})";
    [SerializeField]
    private Color fullRowColor = Color.white;
    [SerializeField]
    private Color notFullRowColor = Color.white;

    public void Fill(ProductGroup productGroup, int quantity, int maxNumberProductsPerRow, ProductPart productPart = null)
    {
        // Reactivates the row, so pools will no longer see it as free.
        IsFree = false;
        
        FillProductInfo(productGroup, productPart);
        // Only exact equality counts as full; 5 of 4 uses the not-full colour.
        productInfoTextUGUI.color = quantity == maxNumberProductsPerRow 
            ? fullRowColor
            : notFullRowColor;
        // amountTextFormat is editable in the inspector. If it is malformed, string.Format throws
        // FormatException and the constant fallback gives, for example, "(3/4)".
        try
        {
            productInfoTextUGUI.text = string.Format(amountTextFormat, quantity, maxNumberProductsPerRow);
        }
        catch (System.FormatException)
        {
            productInfoTextUGUI.text = string.Format(FALLBACK_AMOUNT_TEXT_FORMAT, quantity, maxNumberProductsPerRow);
        }
    }

    public void SetInfoTextActive(bool active)
    {
        productInfoTextUGUI.gameObject.SetActive(active);
    }
}
}
