/*
 * Builds one label from a formatted quantity, an optional upper range and a piece count, and shows
 * the piece icon only when there are pieces.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using TMPro;

[AddComponentMenu("Quantity Label")]
public class QuantityLabelUI : UIBehaviour
{

	[SerializeField] protected TextMeshProUGUI quantityLabel;
	[SerializeField] private Image pieceIcon;

	public void SetData(float quantity, ProductQuantityType quantityType, int pieceCount = 0, int precision = 0, float quantityTopRange = 0f)
	{
		string quantityString = PresentationUtils.ProductQuantityToString(quantity, quantityType, precision);
		// A negative quantity hides the object, a positive one shows it, and zero leaves it as it
		// is.
		if (quantity < 0f)
		{
			gameObject.SetActive(false);
		}

		if (quantity > 0f)
		{
			gameObject.SetActive(true);
			// The upper range is used only when the quantity is positive, giving text such as
			// "<low> - <high>".
			if (quantityTopRange > 0f)
				quantityString = quantityString + " - " + PresentationUtils.ProductQuantityToString(quantityTopRange, quantityType, precision);
		}

		// With both present, the text reads as "<quantity> = <pieces>", for example "... = 3" for
		// three pieces.
		if (quantity > 0f && pieceCount > 0)
			quantityString += " = ";

		if (pieceCount > 0)
			quantityString += pieceCount.ToString();

		if (quantityLabel != null)
			quantityLabel.text = quantityString;

		if (pieceIcon != null)
			pieceIcon.enabled = pieceCount > 0;
	}
}
