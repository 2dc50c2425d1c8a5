/// <summary>
/// Player abilities grouped by explicit values in steps of ten, each member after a group's start
/// numbering on by one.
/// </summary>
public enum PlayerActionAbility
{
	Walk,
	RotateCamera,
	Crouch,
	Throw = 10,
	BuyProducts = 20,
	BuyContainers,
	PickUpProductParts = 30,
	PickUpContainers,
	PickUpTools,
	RightClickTV = 40,
	RightClickNotebook,
	RightClickShop,
	Clicking = 50,
	ShopPadSwitchTabs = 60,
	ShopPadBuying
}
