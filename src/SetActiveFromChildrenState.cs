/*
 * Each frame, sets targetObject active only when every transform under it whose parent is this
 * object's transform is active; with none, All returns true.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SetActiveFromChildrenState : MonoBehaviour
{
	[SerializeField]
	private GameObject targetObject;
	private IEnumerable<GameObject> children;

	private void OnEnable()
	{
		// The query is deferred, so each Update reruns GetComponentsInChildren, including inactive
		// children, and counts children added later.
		children = from x in targetObject.GetComponentsInChildren<Transform>(true)
				   where x.parent == this.transform
				   select x.gameObject;
	}

	private void Update()
	{
		this.targetObject.SetActive(children.All(x => x.activeSelf));

	}
}
