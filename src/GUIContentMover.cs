/*
 * Slides a UI item into its real parent's slot. The item is first parented under a temporary
 * transform, then Update moves it right in world space at speedFactor units per second. Once its
 * local x reaches the real parent's, EndMove reparents it back and disables the component. Each
 * mover can hold a list of neighbours. When it comes within 0.33 units of the last neighbour, it
 * enables those that have not updated since their last InitNextTime, so movement passes along the
 * chain once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GUIContentMover : MonoBehaviour
{
	/// <summary>
	/// Starts 1 + 0.1×count world units to the left; for example, count 3 starts 1.3 units back.
	/// </summary>
	public void InitFirstTime(List<GUIContentMover> neighbours, Transform tempParent, int count)
	{
		base.enabled = true;
		this.preEnabled = false;
		this.neighbours = neighbours;
		this.realParent = base.transform.parent;
		base.transform.SetParent(tempParent);
		base.transform.Translate(-this.right * (1f + 0.1f * count), Space.World);
	}

	/// <summary>
	/// Records the current parent as the destination. Resetting updated lets a neighbour's push
	/// enable this mover again, since this call leaves it disabled.
	/// </summary>
	public void InitNextTime(Transform tempParent)
	{
		this.realParent = base.transform.parent;
		base.transform.SetParent(tempParent);
		this.updated = false;
	}

	public void InitNextTime(Transform tempParent, Transform realParent)
	{
		this.realParent = realParent;
		base.transform.SetParent(tempParent);
		this.updated = false;
	}

	public void PreEnable()
	{
		this.preEnabled = true;
	}

	public void Enable()
	{
		base.enabled = true;
		this.preEnabled = false;
	}

	private void Update()
	{
		this.updated = true;
		base.transform.Translate(this.right * Time.deltaTime * this.speedFactor, Space.World);
		// Removes only this component once the destination is destroyed; the move for this frame
		// has already happened.
		if (this.realParent == null)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		// Finishing does not return, so the neighbour push check below still runs this frame.
		if (base.transform.localPosition.x >= this.realParent.transform.localPosition.x - 0.01f)
		{
			this.EndMove();
		}
		if (!this.startedPushing && this.neighbours != null && this.neighbours.Count > 0)
		{
			if (this.neighbours[this.neighbours.Count - 1] == null)
			{
				return;
			}
			if (Vector3.Distance(base.transform.position, this.neighbours[this.neighbours.Count - 1].transform.position) < 0.33f)
			{
				List<GUIContentMover> list = this.neighbours;
				for (int i = 0; i < list.Count; i++)
				{
					GUIContentMover guicontentMover = list[i];
					// Destroyed neighbours and those already updated are skipped; clearing the
					// list makes the push happen once.
					if (!guicontentMover.updated && !LanleTix.Extensions.IsNull(guicontentMover))
					{
						guicontentMover.Enable();
					}
				}
				this.startedPushing = true;
				this.neighbours.Clear();
			}
		}
	}

	/// <summary>
	/// Snaps exactly onto the real parent's position and resets every flag so the mover can be
	/// reused.
	/// </summary>
	public void EndMove()
	{
		base.transform.SetParent(this.realParent);
		base.transform.position = this.realParent.position;
		base.enabled = this.preEnabled = this.startedPushing = false;
	}

	private Vector3 right = Vector3.right;

	[SerializeField]
	private float speedFactor = 1f;

	private Vector3 realPosition;

	public Transform realParent;

	public bool startedPushing;

	public bool preEnabled;

	public bool updated;

	public bool endMove;

	private List<GUIContentMover> neighbours;
}
