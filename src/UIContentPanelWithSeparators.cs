/*
 * Content panel that updates the base view, then places a separator between each pair of
 * neighboring elements. Separators are created only when more are needed and kept for reuse, and
 * extra ones are hidden rather than destroyed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

public abstract class UIContentPanelWithSeparators<UIParent, UIElement, DataElement> : UIContentPanel<UIParent, UIElement, DataElement> 
where UIParent : MonoBehaviour
where UIElement : MonoBehaviour
{
	[Tooltip("Prefab of separator object to spawn.")]
	[SerializeField] protected GameObject separatorPrefab;

	protected List<GameObject> spawnedSeparators = new List<GameObject>();

	public GameObject SeparatorPrefab { get => separatorPrefab; }

	public void UpdateView(IReadOnlyList<DataElement> dataToDisplay)
	{
		base.UpdateView(dataToDisplay);

		// One fewer separator than items, never below zero: 4 items need 3, and 0 items need 0.
		int separatorCount = Mathf.Clamp(dataToDisplay.Count - 1, 0, dataToDisplay.Count);
		// This is zero or negative when enough separators exist, so the spawn loop is skipped.
		int separatorsToSpawn = separatorCount - spawnedSeparators.Count;

		// Spawn Separators
		for (int i = 0; i < separatorsToSpawn; i++)
		{
			GameObject separator = GameObject.Instantiate(separatorPrefab, contentParent);
			// Adds the separator's list index to its name, for example " 2".
			separator.name += string.Format(" {0}", spawnedSeparators.Count);
			spawnedSeparators.Add(separator);
		}

		// Show separators where needed
		for (int i = 0; i < separatorCount; i++)
		{
			// Moving separator i to just after element i, in ascending order, places it between
			// elements i and i+1.
			int siblingIndex = spawnedObjects[i].transform.GetSiblingIndex();
			spawnedSeparators[i].transform.SetSiblingIndex(siblingIndex + 1);
			spawnedSeparators[i].gameObject.SetActive(true);
		}

		// Hide remaining separators
		for (int i = separatorCount; i < spawnedSeparators.Count; i++)
			spawnedSeparators[i].gameObject.SetActive(false);
	}
}
