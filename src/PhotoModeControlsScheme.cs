/// <summary>
/// Photo mode control schemes: common, general and checkout.
/// </summary>
public enum PhotoModeControlsScheme
{
	Common,
	GeneralPhotoMode,
	CheckoutPhotoMode
}
