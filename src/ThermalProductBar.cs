/*
 * Heat bar that also shows a product's name, icon and icon tint, with the name set as a
 * localization ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThermalProductBar : ThermalBar
{
	[SerializeField] private AutoLocalizedTextMeshProUGUI productNameLabel;
	[SerializeField] private Image productIcon;
	
	public void SetProductData(string nameLocID, Sprite icon, Color color)
	{
		productNameLabel.text = nameLocID;
		productIcon.sprite = icon;
		productIcon.color = color;
	}
}
