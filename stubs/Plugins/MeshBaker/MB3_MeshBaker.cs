// Stand-in for Mesh Baker: the baker keeps which objects are shown or hidden and applies it to their renderers; nothing is baked.
using System.Collections.Generic;
using UnityEngine;

public class MB3_MeshBaker : MonoBehaviour
{
	private readonly Dictionary<GameObject, bool> pendingVisibility = new Dictionary<GameObject, bool>();

	public void ShowHide(GameObject[] showObjs, GameObject[] hideObjs)
	{
		if (showObjs != null)
		{
			foreach (GameObject go in showObjs)
			{
				pendingVisibility[go] = true;
			}
		}
		if (hideObjs != null)
		{
			foreach (GameObject go in hideObjs)
			{
				pendingVisibility[go] = false;
			}
		}
	}

	public void ApplyShowHide()
	{
		foreach (KeyValuePair<GameObject, bool> entry in pendingVisibility)
		{
			if (entry.Key == null)
			{
				continue;
			}
			foreach (Renderer renderer in entry.Key.GetComponentsInChildren<Renderer>(true))
			{
				renderer.enabled = entry.Value;
			}
		}
		pendingVisibility.Clear();
	}
}
