/// <summary>
/// Quantity unit kinds: None, GKg and MlL.
/// </summary>
public enum ProductQuantityType
{
	None,
	GKg,
	MlL
}
