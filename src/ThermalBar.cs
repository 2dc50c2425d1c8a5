/*
 * Two-stage heat bar: green fills for heat from 0 to 100, and red for heat from 100 to 200.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ThermalBar : UIBehaviour
{
	[SerializeField] private Image greenFill;

	[SerializeField] private Image redFill;

	public float Heat { get; set; }

	protected override void Awake()
	{
		UpdateThermal(0);
	}
	
	public void UpdateThermal(float heat)
	{
		Heat = heat;
		// For example, heat 150 gives green 1.0 and red 0.5, and heat -10 leaves both empty.
		greenFill.fillAmount = Mathf.Clamp(heat, 0f, 100f) * 0.01f;
		redFill.fillAmount = Mathf.Clamp(heat - 100f, 0f, 100f) * 0.01f;
	}
}
