/*
 * Cream profile variants, valued from zero upward in the order declared here.
 */
namespace Baking.Cream
{
	public enum CreamType
	{
		Triangle,
		Star_1,
		Star_2,
		Star_3,
		Star_4,
		Round,
		Cross,
		Flower
	}
}
