/*
 * Three recipe difficulty levels, valued zero to two in the order Easy, Medium, Hard.
 */
namespace Baking
{
	public enum CakeRecipeDifficulty
	{
		Easy,
		Medium,
		Hard
	}
}
