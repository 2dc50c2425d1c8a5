using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Token: 0x020000B6 RID: 182
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(LayoutGroup))]
[RequireComponent(typeof(ContentSizeFitter))]
[ExecuteInEditMode]
public class GUIAutoUpdatableContentSizeFitter : MonoBehaviour
{
	// Token: 0x06000326 RID: 806 RVA: 0x0001C484 File Offset: 0x0001A684
	private void Awake()
	{
		// Awake takes a first snapshot so Update compares against starting values rather than
		// defaults.
		this.myTransform = base.GetComponent<RectTransform>();
		this.layoutGroup = base.GetComponent<LayoutGroup>();
		this.contentSizeFitter = base.GetComponent<ContentSizeFitter>();
		this.myChildCount = this.GetActiveChildCount();
		this.myRect = this.myTransform.rect;
		this.mySize = this.myTransform.sizeDelta;
		this.UpdateCurrentChildren();
	}

	// Token: 0x06000327 RID: 807 RVA: 0x0001C4E8 File Offset: 0x0001A6E8
	private void Update()
	{
		// A change to this object's own size refreshes and returns early; the child snapshot is
		// retaken only on the child path.
		if (this.myRect != this.myTransform.rect || this.mySize != this.myTransform.sizeDelta)
		{
			this.UpdateFitter();
			return;
		}
		if (this.myChildCount != this.GetActiveChildCount() || this.ChildrenChanged())
		{
			this.UpdateFitter();
			this.UpdateCurrentChildren();
		}
	}

	// Token: 0x06000328 RID: 808 RVA: 0x0001C553 File Offset: 0x0001A753
	private void UpdateFitter()
	{
		this.myChildCount = this.GetActiveChildCount();
		this.myRect = this.myTransform.rect;
		this.mySize = this.myTransform.sizeDelta;
		// In edit mode only the snapshots are refreshed; the fitter is toggled only while playing.
		if (Application.isPlaying)
		{
			this.ToggleCSFInParents();
		}
	}

	// Token: 0x06000329 RID: 809 RVA: 0x0001C590 File Offset: 0x0001A790
	private void ToggleCSF()
	{
		// The fitter runs for one frame, then is turned off and its resulting size is written back
		// to keep the layout fixed.
		this.contentSizeFitter.enabled = true;
		Game.Coroutines.StartWaitForEndOfFrame(delegate
		{
			this.mySize = this.myTransform.sizeDelta;
			this.contentSizeFitter.enabled = false;
			this.myTransform.sizeDelta = this.mySize;
		});
	}

	// Token: 0x0600032A RID: 810 RVA: 0x0001C5A4 File Offset: 0x0001A7A4
	private void ToggleCSFInParents()
	{
		// Includes this object and every ancestor with the component, so nested fitters resize
		// together.
		GUIAutoUpdatableContentSizeFitter[] componentsInParent = base.transform.GetComponentsInParent<GUIAutoUpdatableContentSizeFitter>();
		for (int i = 0; i < componentsInParent.Length; i++)
		{
			componentsInParent[i].ToggleCSF();
		}
	}

	// Token: 0x0600032B RID: 811 RVA: 0x0001C5D4 File Offset: 0x0001A7D4
	private int GetActiveChildCount()
	{
		int num = 0;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			if (base.transform.GetChild(i).gameObject.activeSelf)
			{
				num++;
			}
		}
		return num;
	}

	// Token: 0x0600032C RID: 812 RVA: 0x0001C618 File Offset: 0x0001A818
	private List<RectTransform> GetActiveChildrenTransforms()
	{
		List<RectTransform> list = new List<RectTransform>();
		for (int i = 0; i < base.transform.childCount; i++)
		{
			// A plain cast throws if a child has a Transform instead of a RectTransform.
			RectTransform component = (RectTransform)base.transform.GetChild(i);
			if (component != null && component.gameObject.activeSelf)
			{
				list.Add(component);
			}
		}
		return list;
	}

	// Token: 0x0600032D RID: 813 RVA: 0x0001C66C File Offset: 0x0001A86C
	private void UpdateCurrentChildren()
	{
		this.childrenTransforms = this.GetActiveChildrenTransforms();
		this.childrenRects = this.childrenTransforms.Select(x => x.rect).ToList<Rect>();
		this.childrenSizes = this.childrenTransforms.Select(x => x.sizeDelta).ToList<Vector2>();
	}

	// Token: 0x0600032E RID: 814 RVA: 0x0001C6F4 File Offset: 0x0001A8F4
	private bool ChildrenChanged()
	{
		for (int i = 0; i < this.childrenTransforms.Count; i++)
		{
			// A destroyed child compares equal to null in Unity, which counts as a change.
			if (this.childrenTransforms[i] == null)
			{
				return true;
			}
		}
		List<RectTransform> activeChildrenTransforms = this.GetActiveChildrenTransforms();
		if (activeChildrenTransforms.Count != this.childrenTransforms.Count)
		{
			return true;
		}
		// Children are compared by position in the list, so reordering with equal sizes also
		// counts as a change.
		for (int j = 0; j < this.childrenTransforms.Count; j++)
		{
			if (this.childrenRects[j] != activeChildrenTransforms[j].rect)
			{
				return true;
			}
			if (this.childrenSizes[j] != activeChildrenTransforms[j].sizeDelta)
			{
				return true;
			}
		}
		return false;
	}

	// Token: 0x04000590 RID: 1424
	private RectTransform myTransform;

	// Token: 0x04000591 RID: 1425
	[SerializeField]
	[ReadOnly]
	private LayoutGroup layoutGroup;

	// Token: 0x04000592 RID: 1426
	[SerializeField]
	[ReadOnly]
	private ContentSizeFitter contentSizeFitter;

	// Token: 0x04000593 RID: 1427
	private int myChildCount;

	// Token: 0x04000594 RID: 1428
	private Rect myRect;

	// Token: 0x04000595 RID: 1429
	private Vector2 mySize;

	// Token: 0x04000596 RID: 1430
	[SerializeField]
	private List<RectTransform> childrenTransforms;

	// Token: 0x04000597 RID: 1431
	private List<Rect> childrenRects;

	// Token: 0x04000598 RID: 1432
	private List<Vector2> childrenSizes;
}
