/*
 * Serializable settings for one hint: title and description, an anchor transform with an offset,
 * an optional predicate over an object list with a label function and a completion callback, and a
 * sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HintorialArgs
{
	public string title;

	public string description;

	public RectTransform hinge;

	public Vector2 hingeOffset;

	public List<object> predicateObjectsList;

	public Predicate<object> predicate;

	public Func<object, string> labelFunc;

	public Action listCompleteCallback;

	public Sprite spite;

	public HintorialArgs()
	{
	}

	public HintorialArgs(string title, string description = "", GameObject hinge = null)
	{
		this.title = title;
		// An empty description defaults to the title with "_desc" appended.
		this.description = ((description == "") ? (title + "_desc") : description);
		// Without a GameObject, hinge stays unset.
		if (hinge != null)
		{
			this.hinge = hinge.GetComponent<RectTransform>();
		}
	}

	public HintorialArgs(string title, string description, GameObject hinge, Vector2 hingeOffset)
		: this(title, description, hinge)
	{
		this.hingeOffset = hingeOffset;
	}
}
