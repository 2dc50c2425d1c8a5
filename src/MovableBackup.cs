/*
 * Records, for each GameObject, a logical parent, a list of children and a saved layer, so a group
 * of objects keeps its structure and original layers while its real transform hierarchy or layers
 * change. Init captures these once. Attach and Detach keep the parent link and the parent's
 * children list in step, and CanBeAttached walks those links both ways to refuse loops. The layer
 * methods and DoRecursive recurse through Children rather than through transforms, so they still
 * reach objects that NullMovableParents has unparented, and CollapseMovable restores those
 * transform parents from the stored parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

public class MovableBackup : MonoBehaviour
{
	public int LayerBackup
	{
		get
		{
			return this.layerBackup;
		}
		set
		{
			this.layerBackup = value;
		}
	}

	public List<Transform> Children
	{
		get
		{
			// Entries whose Transform was destroyed compare equal to null under Unity's overloaded
			// ==, so they are pruned from the stored list on every read and callers never iterate
			// dead entries.
			this.children.RemoveAll((Transform ch) => ch == null);
			return this.children;
		}
	}

	/// <summary>
	/// Runs once unless reset is true. Both saved layers start equal to the current layer, so
	/// RevertBackupLayer before any ChangeBackupLayer changes nothing.
	/// </summary>
	public void Init(bool reset = false)
	{
		if (reset)
		{
			this.init = false;
		}
		if (this.init)
		{
			return;
		}
		this.layerBackup = base.gameObject.layer;
		this.backupLayerBackup = base.gameObject.layer;
		this.parent = base.transform.parent;
		this.children = new List<Transform>();
		// Only direct children are recorded; deeper levels rely on their own MovableBackup having
		// been initialised, as AddBackup does for each component it adds.
		foreach (object obj in base.transform)
		{
			Transform item = (Transform)obj;
			this.children.Add(item);
		}
		this.init = true;
	}

	/// <summary>
	/// A null target does nothing. Only the new parent's children list is updated; the previous
	/// parent's list is left as it is.
	/// </summary>
	public void Attach(Transform to)
	{
		if (to != null)
		{
			base.transform.SetParent(to);
			this.parent = to;
			MovableBackup parentBackup = this.parent.gameObject.GetComponent<MovableBackup>();
			// The Contains check keeps repeated attaches to the same parent from adding duplicate
			// entries.
			if (parentBackup != null && !parentBackup.children.Contains(base.transform))
			{
				parentBackup.children.Add(base.transform);
			}
		}
	}

	/// <summary>
	/// Clears only the logical link and the parent's list entry; the transform's real parent is not
	/// changed.
	/// </summary>
	public void Detach()
	{
		if (this.parent != null)
		{
			MovableBackup parentBackup = this.parent.gameObject.GetComponent<MovableBackup>();
			if (parentBackup != null)
			{
				parentBackup.children.Remove(base.transform);
			}
			this.parent = null;
		}
	}

	public void DetachChildren()
	{
		// Iterates a copy because each child's Detach removes it from this.children, which would
		// invalidate a live enumerator.
		using (List<Transform>.Enumerator enumerator = this.Children.ToList<Transform>().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Transform transform = enumerator.Current;
				transform.GetComponent<MovableBackup>().Detach();
			}
		}
	}

	public bool IsAttached()
	{
		return this.parent != null;
	}

	/// <summary>
	/// Passing null answers whether the object is currently unattached.
	/// </summary>
	public bool IsAttached(Transform to)
	{
		return this.parent == to;
	}

	/// <summary>
	/// Refuses an attach that would form a loop in the logical graph. With X under P under G,
	/// X.CanBeAttached(G) is false in the second walk because G is an ancestor of X.
	/// G.CanBeAttached(X) is false in the first walk because G is among X's ancestors. A null
	/// target is always allowed unless already unattached.
	/// </summary>
	public bool CanBeAttached(Transform to)
	{
		if (this.IsAttached(to))
		{
			return false;
		}
		if (to == null)
		{
			return true;
		}
		MovableBackup movableBackup = to.GetComponent<MovableBackup>();
		Transform transform = (movableBackup != null) ? movableBackup.parent : null;
		// Visits the target's ancestors, not the target itself, and stops at the first ancestor
		// without a MovableBackup.
		while (movableBackup != null && transform != null)
		{
			if (transform == base.transform)
			{
				return false;
			}
			movableBackup = ((movableBackup.parent != null) ? movableBackup.parent.GetComponent<MovableBackup>() : null);
			transform = ((movableBackup != null) ? movableBackup.transform : null);
		}
		transform = this.parent;
		movableBackup = null;
		if (transform != null)
		{
			movableBackup = transform.GetComponent<MovableBackup>();
		}
		while (movableBackup != null && transform != null)
		{
			if (transform == to)
			{
				return false;
			}
			movableBackup = ((movableBackup.parent != null) ? movableBackup.parent.GetComponent<MovableBackup>() : null);
			transform = ((movableBackup != null) ? movableBackup.transform : null);
		}
		return true;
	}

	/// <summary>
	/// Each object compares its own current layer against notWhenThis, so an excluded object keeps
	/// its layer while its children are still processed. Every listed child must carry a
	/// MovableBackup.
	/// </summary>
	public void SetLayer(int layer, int[] notWhenThis = null, bool changeChildren = true)
	{
		bool layerAllowed = true;
		if (notWhenThis != null)
		{
			for (int i = 0; i < notWhenThis.Length; i++)
			{
				if (base.gameObject.layer == notWhenThis[i])
				{
					layerAllowed = false;
					break;
				}
			}
		}
		// Immutable objects keep their layer but still pass the call on to their children.
		if (layerAllowed && !this.layerIsImmutable)
		{
			base.gameObject.layer = layer;
		}
		if (changeChildren)
		{
			foreach (Transform transform in this.Children)
			{
				transform.GetComponent<MovableBackup>().SetLayer(layer, notWhenThis, true);
			}
		}
	}

	/// <summary>
	/// Always recurses and restores layerBackup, the value set by Init, ChangeBackupLayer or the
	/// editor methods.
	/// </summary>
	public void RevertLayer()
	{
		if (!this.layerIsImmutable)
		{
			base.gameObject.layer = this.layerBackup;
		}
		foreach (Transform transform in this.Children)
		{
			transform.GetComponent<MovableBackup>().RevertLayer();
		}
	}

	/// <summary>
	/// Gives the saved layer one step of undo without touching the live layer. For example, with a
	/// backup of 8, ChangeBackupLayer(12) gives backup 12 and previous 8. A second call,
	/// ChangeBackupLayer(13), gives 13 and 12, so RevertBackupLayer then returns to 12, not 8.
	/// </summary>
	public void ChangeBackupLayer(int layer, bool childrenToo = true)
	{
		MovableBackup movableBackup = base.gameObject.GetComponent<MovableBackup>();
		if (movableBackup != null)
		{
			movableBackup.backupLayerBackup = movableBackup.layerBackup;
			movableBackup.layerBackup = layer;
		}
		if (childrenToo)
		{
			foreach (Transform transform in this.Children)
			{
				transform.GetComponent<MovableBackup>().ChangeBackupLayer(layer, true);
			}
		}
	}

	public void RevertBackupLayer(bool withChildren = true)
	{
		MovableBackup movableBackup = base.gameObject.GetComponent<MovableBackup>();
		if (movableBackup != null)
		{
			movableBackup.layerBackup = movableBackup.backupLayerBackup;
		}
		if (withChildren)
		{
			foreach (Transform transform in this.Children)
			{
				transform.GetComponent<MovableBackup>().RevertBackupLayer(true);
			}
		}
	}

	/// <summary>
	/// Pre-order: the action runs on this object before any descendant, following the logical
	/// children.
	/// </summary>
	public void DoRecursive(Action<GameObject> action)
	{
		action(base.gameObject);
		foreach (Transform transform in this.Children)
		{
			transform.GetComponent<MovableBackup>().DoRecursive(action);
		}
	}

	/// <summary>
	/// An object without a MovableBackup counts as not attached, and the static Attach and Detach
	/// helpers below ignore it.
	/// </summary>
	public static bool IsAttached(MonoBehaviour c, Transform to)
	{
		MovableBackup backup = c.GetComponent<MovableBackup>();
		return backup != null && backup.IsAttached(to);
	}

	public static void Attach(MonoBehaviour c, Transform to)
	{
		MovableBackup backup = c.GetComponent<MovableBackup>();
		if (backup != null)
		{
			backup.Attach(to);
		}
	}

	public static void Detach(MonoBehaviour c)
	{
		MovableBackup backup = c.GetComponent<MovableBackup>();
		if (backup != null)
		{
			backup.Detach();
		}
	}

	public static void Attach(GameObject c, Transform to)
	{
		MovableBackup backup = c.GetComponent<MovableBackup>();
		if (backup != null)
		{
			backup.Attach(to);
		}
	}

	public static void Detach(GameObject c)
	{
		MovableBackup backup = c.GetComponent<MovableBackup>();
		if (backup != null)
		{
			backup.Detach();
		}
	}

	/// <summary>
	/// With no extra arguments, notWhenThis is an empty array, so no layer is excluded.
	/// </summary>
	public static void SetLayer(IMovable movable, int layer, params int[] notWhenThis)
	{
		MovableBackup movableBackup = movable.PhysicsController.MovableBackup;
		if (movableBackup != null)
		{
			movableBackup.SetLayer(layer, notWhenThis, true);
		}
	}

	public static void RevertLayer(IMovable movable)
	{
		MovableBackup movableBackup = movable.PhysicsController.MovableBackup;
		if (movableBackup != null)
		{
			movableBackup.RevertLayer();
		}
	}

	/// <summary>
	/// Each component that AddComponentRecursive supplies to the callback is initialised with the
	/// same reset flag.
	/// </summary>
	public static void AddBackup(GameObject gameObject, bool reset = false)
	{
		gameObject.AddComponentRecursive(delegate(MovableBackup c)
		{
			c.Init(reset);
		}, null);
	}

	public static void NullMovableParents(IMovable movable)
	{
		// Only the real transform parents are cleared; each MovableBackup.parent keeps the link so
		// CollapseMovable can restore it.
		using (List<Transform>.Enumerator enumerator = movable.NullParentWhenInHand.ToList<Transform>().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Transform transform = enumerator.Current;
				transform.parent = null;
			}
		}
	}

	/// <summary>
	/// Re-parents each listed transform to its stored logical parent. SetParent keeps the world
	/// pose by default, and transforms without a MovableBackup stay where they are.
	/// </summary>
	public static void CollapseMovable(IMovable movable)
	{
		if (movable == null)
		{
			return;
		}
		foreach (Transform transform in movable.NullParentWhenInHand.ToList<Transform>())
		{
			MovableBackup backup = transform.GetComponent<MovableBackup>();
			if (backup != null)
			{
				transform.SetParent(backup.parent);
			}
		}
	}

	public static List<T> GetComponentsInChildern<T>(GameObject go) where T : Component
	{
		List<T> list = new List<T>();
		MovableBackup._GetComponents<T>(list, go);
		return list;
	}

	/// <summary>
	/// Includes go itself. When go has a MovableBackup, only its logical children are searched;
	/// otherwise the search falls back to its real transform children.
	/// </summary>
	private static void _GetComponents<T>(List<T> addHere, GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component != null)
		{
			addHere.Add(component);
		}
		MovableBackup backup = go.GetComponent<MovableBackup>();
		if (backup != null)
		{
			using (List<Transform>.Enumerator enumerator = backup.Children.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Transform transform = enumerator.Current;
					MovableBackup._GetComponents<T>(addHere, transform.gameObject);
				}
				// Returning here skips the transform-children fallback once the logical children
				// have been visited.
				return;
			}
		}
		foreach (object obj in go.transform)
		{
			Transform child = (Transform)obj;
			MovableBackup._GetComponents<T>(addHere, child.gameObject);
		}
	}

	/// <summary>
	/// Searches the object and then its ancestors, preferring the stored logical parent over the
	/// transform parent. The walk stops at an object whose MovableBackup has no parent, even if its
	/// transform has one. Components that are not MonoBehaviours are accepted whether or not they
	/// are enabled.
	/// </summary>
	public static T TryGetComponent<T>(GameObject gameObject, bool includeDisabled = true)
	{
		T t = default(T);
		do
		{
			t = gameObject.GetComponent<T>();
			MonoBehaviour monoBehaviour = t as MonoBehaviour;
			if (t != null && (includeDisabled || monoBehaviour == null || monoBehaviour.enabled))
			{
				return t;
			}
			MovableBackup backup = gameObject.GetComponent<MovableBackup>();
			if (backup != null)
			{
				if (backup.parent != null)
				{
					gameObject = backup.parent.gameObject;
				}
				else
				{
					gameObject = null;
				}
			}
			else if (gameObject.transform.parent != null)
			{
				gameObject = gameObject.transform.parent.gameObject;
			}
			else
			{
				gameObject = null;
			}
		}
		while (gameObject != null);
		// Reached when no object qualifies; t then holds whatever the last visited object
		// returned, which may be a disabled component.
		return t;
	}

	/// <summary>
	/// Adds a backup only to direct children that lack one, copying this object's saved layer. The
	/// new children are not added to this object's children list.
	/// </summary>
	[ContextMenu("Add movablebackup to children")]
	public void AddMovablebackToChildren()
	{
		foreach (object obj in base.gameObject.transform)
		{
			Transform transform = (Transform)obj;
			if (transform.gameObject.GetComponent<MovableBackup>() == null)
			{
				MovableBackup movableBackup = transform.gameObject.AddComponent<MovableBackup>();
				movableBackup.layerBackup = this.layerBackup;
				movableBackup.parent = base.gameObject.transform;
			}
		}
	}

	/// <summary>
	/// Recurses down the real transform hierarchy and overwrites the saved layer of existing
	/// backups too. The parent link is set only on newly added components.
	/// </summary>
	[ContextMenu("Set same layer to children")]
	public void SetSameLayerToChildren()
	{
		foreach (object obj in base.gameObject.transform)
		{
			Transform transform = (Transform)obj;
			MovableBackup movableBackup = transform.gameObject.GetComponent<MovableBackup>();
			if (movableBackup == null)
			{
				movableBackup = transform.gameObject.AddComponent<MovableBackup>();
				movableBackup.parent = base.gameObject.transform;
			}
			movableBackup.layerBackup = this.layerBackup;
			movableBackup.SetSameLayerToChildren();
		}
	}

	[ContextMenu("Set layer from gameobject")]
	public void SetLayerFromGameobject()
	{
		MovableBackup movableBackup = base.gameObject.GetComponent<MovableBackup>();
		if (movableBackup != null)
		{
			movableBackup.layerBackup = base.gameObject.layer;
		}
	}

	/// <summary>
	/// Rebuilds the whole subtree's backup data from the current transform hierarchy, adding
	/// components wherever they are missing.
	/// </summary>
	[ContextMenu("FindChildren")]
	public void FindChildren()
	{
		this.SetValues(base.transform, true);
	}

	private void SetValues(Transform value, bool recursive = false)
	{
		if (value == null)
		{
			return;
		}
		MovableBackup movableBackup = value.GetComponent<MovableBackup>();
		if (movableBackup == null)
		{
			movableBackup = value.gameObject.AddComponent<MovableBackup>();
		}
		movableBackup.layerBackup = value.gameObject.layer;
		if (movableBackup != null)
		{
			// A fresh list replaces the old one, so links to objects that are no longer real
			// children are dropped.
			movableBackup.children = new List<Transform>();
			movableBackup.children.Clear();
			foreach (object obj in value)
			{
				Transform item = (Transform)obj;
				if (!movableBackup.children.Contains(item))
				{
					movableBackup.children.Add(item);
				}
			}
			// The logical parent is reset to the real transform parent, which discards any link
			// from an earlier Attach.
			movableBackup.parent = movableBackup.transform.parent;
		}
		if (recursive)
		{
			foreach (object obj2 in value)
			{
				Transform child = (Transform)obj2;
				this.SetValues(child, true);
			}
		}
	}

	/// <summary>
	/// Logical children. This list is serialized and can differ from the transform's real children
	/// while parents are nulled.
	/// </summary>
	public List<Transform> children = new List<Transform>();

	/// <summary>
	/// Logical parent, kept while the transform's real parent is null so the hierarchy can be
	/// restored.
	/// </summary>
	public Transform parent;

	private IMovable movable;

	/// <summary>
	/// The layer that RevertLayer restores.
	/// </summary>
	[SerializeField]
	private int layerBackup;

	/// <summary>
	/// When set, SetLayer and RevertLayer leave this object's own layer alone.
	/// </summary>
	[SerializeField]
	private bool layerIsImmutable;

	/// <summary>
	/// Previous saved layer, used as the single undo step of ChangeBackupLayer.
	/// </summary>
	private int backupLayerBackup;

	private bool init;
}
