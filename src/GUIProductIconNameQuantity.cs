using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script used to display product icon, name and quantity
/// </summary>
public class GUIProductIconNameQuantity : MonoBehaviour
{
    //START: local
    public Text      nameText;
    public Text      quantityText;
	public Image     iconImage;
    public Transform additionalObjects;
    /// <summary>
    /// -1 means undefined because 0 is a valid ID.
    /// </summary>
    public int       itemID; // -1 if undefined because value of 0 may be valid
	//END: local

	public void SetData(ProductGroup group, float quantity, int itemID = -1)
    {
		nameText.text = Localization.Get("product_" + group.id);
		// The quantity is rounded to the nearest whole number before formatting, unlike the hover
		// row, which rounds liquids and spices up.
		quantityText.text = PresentationUtils.GetProductCountString(group, Mathf.RoundToInt(quantity), "", false);

        // The second output of GetIcon is discarded. A null sprite hides the image.
        PresentationUtils.GetIcon(group, out Sprite icon, out _);
        iconImage.sprite  = icon;
        iconImage.enabled = (iconImage.sprite != null);

        this.itemID = itemID;
	}
}
