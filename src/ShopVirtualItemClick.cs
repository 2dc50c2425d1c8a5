/*
 * Concrete virtual shop item asset whose presentation name key and icon come straight from
 * serialized fields; its pricing is inherited from ShopVirtualItem.
 */
using UnityEngine;
using Configuration;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "ShopVirtualItemClick", menuName = "CS/Shop/ShopVirtualItemClick", order = 97)]
public class ShopVirtualItemClick : ShopVirtualItem
{
	public override string PresentationNameLocalizationKey {
		get {
			// Returns the localization key itself, not localized text.
			return nameKey;
		}
	}

	public override Sprite PresentationIcon {
		get {
			return icon;
		}
	}

	[SerializeField]
	[HelpBox(@"Represents single item which is gained or taken away when buy or sell virtual currency on shop.
Referenced in PricesConfigurationData by ID.
File name should be the same as ID.
Place in proper VIRTUAL asset bundle.", HelpBoxMessageType.Info)]
    private string nameKey;
	[SerializeField]
	private Sprite icon;

}
