/*
 * Toggles a set of emissive renderers and light objects with the T key, and reapplies the chosen
 * state to every item on every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetSunLight : MonoBehaviour
{
	public List<Renderer> lightsElement;

	public List<GameObject> lights;

	public Color colorEm = new Color(0.93f, 0.88f, 0.85f, 0f);

	public Transform stars;

	private bool lighton = true;

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.T))
		{
			lighton = !lighton;
		}
		if (lighton)
		{
			foreach (Renderer item in lightsElement)
			{
				// colorEm is multiplied by LinearToGammaSpace(4f), a factor above 1, and the
				// result goes to both the material and realtime GI through DynamicGI.SetEmissive.
				Color color = colorEm * Mathf.LinearToGammaSpace(4f);
				item.material.SetColor("_EmissionColor", color);
				DynamicGI.SetEmissive(item, color);
			}
			foreach (GameObject lightObject in lights)
			{
				lightObject.SetActive(value: true);
			}
			return;
		}
		foreach (Renderer lightRenderer in lightsElement)
		{
			// LinearToGammaSpace(0f) is 0, so the off color is all zeros.
			Color offColor = Color.white * Mathf.LinearToGammaSpace(0f);
			lightRenderer.material.SetColor("_EmissionColor", offColor);
			DynamicGI.SetEmissive(lightRenderer, offColor);
		}
		foreach (GameObject lightObject in lights)
		{
			lightObject.SetActive(value: false);
		}
	}
}
