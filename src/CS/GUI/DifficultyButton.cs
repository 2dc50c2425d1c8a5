/*
 * Serializable pairing of a UI button with a difficulty number.
 */
namespace CS.GUI
{
	using UnityEngine.UI;

	[System.Serializable]
	public struct DifficultyButton
	{
		public Button Button;
		public int Difficulty;
	}
}
