/*
 * ScriptableObject asset holding a sprite together with a minimum and a maximum temperature bound.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Icons/Temperature", fileName = "Icons/TemperatureIcon")]
public class TemperatureIcon : ScriptableObject {

	public Sprite icon;
	public float minTemperature;
	public float maxTemperature;
}
