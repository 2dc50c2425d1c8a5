/*
 * Serializable pair of sprites for the selected and deselected looks.
 */
namespace CS.GUI
{
	using UnityEngine;

	[System.Serializable]
	public struct ButtonSpriteSet
	{
		public Sprite Selected;
		public Sprite Deselected;
	}
}
