/*
 * Editor asset holding one decoration's id, localization key, price, texture name and daytime
 * name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "KitchenDecorationScriptable", menuName = "CS/KitchenDecorationScriptable", order = 107)]
public class KitchenDecorationScriptable : ScriptableObject
{
	/// <summary>
	/// Static, so it is shared rather than serialized per asset.
	/// </summary>
	[HideInInspector]
	public static string path = "Assets/Prefabs/Decorations";

	public int iD;

	public string locKey;

	public int price;

	public string textureName;

	public string daytimeName = "Day";
}
