/*
 * Refits this layout and its ancestors at runtime when their size or active children change,
 * without leaving ContentSizeFitter enabled. Awake and UpdateFitter store snapshots of this rect,
 * sizeDelta and active child count. UpdateCurrentChildren stores each active child's rect and
 * size. Update compares these snapshots every frame. On a change, ToggleCSFInParents briefly
 * enables the fitter on this object and on every ancestor carrying this component. In edit mode
 * the snapshots are refreshed but no fitter is toggled.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(LayoutGroup))]
[RequireComponent(typeof(ContentSizeFitter))]
[ExecuteInEditMode]
public class GUIAutoUpdatableContentSizeFitter : MonoBehaviour
{
	private void Awake()
	{
		this.myTransform = base.GetComponent<RectTransform>();
		this.layoutGroup = base.GetComponent<LayoutGroup>();
		this.contentSizeFitter = base.GetComponent<ContentSizeFitter>();
		this.myChildCount = this.GetActiveChildCount();
		this.myRect = this.myTransform.rect;
		this.mySize = this.myTransform.sizeDelta;
		this.UpdateCurrentChildren();
	}

	private void Update()
	{
		// A change to this object's own size returns before the child snapshots are refreshed, so
		// child changes are compared again next frame.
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

	private void UpdateFitter()
	{
		this.myChildCount = this.GetActiveChildCount();
		this.myRect = this.myTransform.rect;
		this.mySize = this.myTransform.sizeDelta;
		// ExecuteInEditMode also runs Update in the editor, where only the snapshots are
		// refreshed.
		if (Application.isPlaying)
		{
			this.ToggleCSFInParents();
		}
	}

	/// <summary>
	/// Enables the fitter so it sizes the rect. The delegate passed to
	/// Game.Coroutines.StartWaitForEndOfFrame then stores the fitted sizeDelta, disables the fitter
	/// and writes the size back so the fitted size stays.
	/// </summary>
	private void ToggleCSF()
	{
		this.contentSizeFitter.enabled = true;
		Game.Coroutines.StartWaitForEndOfFrame(delegate
		{
			this.mySize = this.myTransform.sizeDelta;
			this.contentSizeFitter.enabled = false;
			this.myTransform.sizeDelta = this.mySize;
		});
	}

	private void ToggleCSFInParents()
	{
		// GetComponentsInParent also returns the component on this same GameObject, so this object
		// refits along with each ancestor.
		GUIAutoUpdatableContentSizeFitter[] componentsInParent = base.transform.GetComponentsInParent<GUIAutoUpdatableContentSizeFitter>();
		for (int i = 0; i < componentsInParent.Length; i++)
		{
			componentsInParent[i].ToggleCSF();
		}
	}

	private int GetActiveChildCount()
	{
		int activeCount = 0;
		for (int i = 0; i < base.transform.childCount; i++)
		{
			if (base.transform.GetChild(i).gameObject.activeSelf)
			{
				activeCount++;
			}
		}
		return activeCount;
	}

	private List<RectTransform> GetActiveChildrenTransforms()
	{
		List<RectTransform> list = new List<RectTransform>();
		for (int i = 0; i < base.transform.childCount; i++)
		{
			// The cast requires every child to be a RectTransform.
			RectTransform child = (RectTransform)base.transform.GetChild(i);
			if (child != null && child.gameObject.activeSelf)
			{
				list.Add(child);
			}
		}
		return list;
	}

	private void UpdateCurrentChildren()
	{
		this.childrenTransforms = this.GetActiveChildrenTransforms();
		this.childrenRects = this.childrenTransforms.Select(x => x.rect).ToList<Rect>();
		this.childrenSizes = this.childrenTransforms.Select(x => x.sizeDelta).ToList<Vector2>();
	}

	/// <summary>
	/// Reports a change if a stored child was destroyed, the active count differs, or a rect or
	/// size differs at the same index; matching is by index, so reordering children with equal
	/// sizes goes unnoticed.
	/// </summary>
	private bool ChildrenChanged()
	{
		for (int i = 0; i < this.childrenTransforms.Count; i++)
		{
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

	private RectTransform myTransform;

	[SerializeField]
	[ReadOnly]
	private LayoutGroup layoutGroup;

	[SerializeField]
	[ReadOnly]
	private ContentSizeFitter contentSizeFitter;

	private int myChildCount;

	private Rect myRect;

	private Vector2 mySize;

	[SerializeField]
	private List<RectTransform> childrenTransforms;

	private List<Rect> childrenRects;

	private List<Vector2> childrenSizes;
}
