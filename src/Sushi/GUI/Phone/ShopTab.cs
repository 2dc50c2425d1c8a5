/*
 * Tabs of the phone shop: products, fish, liquids, spices and utensils.
 */
namespace Sushi.GUI.Phone {

	public enum ShopTab {
		Products, Fish, Liquids, Spices, Utensils
	}
}
