/*
 * Hides every listed object while this component is enabled and shows them again when it is
 * disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class HideOnActive : MonoBehaviour
{
	public List<GameObject> Operating = new List<GameObject>();

	private void OnEnable()
	{
		SetActiveForAllOperatingGameObjects(value: false);
	}

	private void OnDisable()
	{
		SetActiveForAllOperatingGameObjects(value: true);
	}

	private void SetActiveForAllOperatingGameObjects(bool value)
	{
		for (int i = 0; i < Operating.Count; i++)
		{
			// A null entry in Operating throws here.
			Operating[i].SetActive(value);
		}
	}
}
