/*
 * Serializable TextMeshPro styling: font asset, font type, colour and size.
 */
namespace Baking.GUI
{
	using TMPro;
	using UnityEngine;

	[System.Serializable]
	public struct TMPTextTagData
	{
		public TMP_FontAsset Font;
		public FontType FontType;
		public Color Color;
		public float Size;
	}
}
