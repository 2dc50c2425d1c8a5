/// <summary>
/// Utensil categories stored in a byte, valued zero to fourteen in declared order.
/// </summary>
public enum UtensilCategory : byte
{
	Boiling,
	Frying,
	Baking,
	Microwave,
	DeepFrying,
	Grill,
	Plate,
	Slicing,
	Blending,
	Other,
	Stirring,
	Cleaning,
	Spatula,
	Tongs,
	Rolling
}
