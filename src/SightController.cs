/*
 * Drives a projector for an assigned IMovable. The projection shows only while that movable is the
 * player's active movable, or is the context controller's current movable, or IgnoreCheckInHand is
 * set, and only while the object's tilt passes the angle check. Each frame it raycasts forward up
 * to 2 units and narrows the projector's clip planes around the hit. Movable must be set, through
 * Initialize or the property, before Update does anything.
 */
using System;
using Initialization;
using UnityEngine;
using LanleTix;

[RequireComponent(typeof(Projector))]
public class SightController : MonoBehaviour, IInitializable
{
	private const float RaycastDistance = 2f;

	[SerializeField]
	private float projectorClipTreshold = 0.1f;

	[SerializeField]
	private float minAngleForEnableSight;

	[SerializeField]
	private bool useMaxAngleForEnableSight;

	[SerializeField]
	private float maxAngleForEnableSight;

	[SerializeField]
	private bool checkIsProperMovableInContextOnly;

	[SerializeField]
	private bool ignoreUpdate;

	private Projector projector;

	private LayerMask layerMask;

	private RaycastHit hit;

	public bool Initialized { get; private set; }

	public IMovable Movable { get; set; }

	public float RaycastTresholdDistance { get; set; }

	public bool IgnoreAngleCheck { get; private set; }

	public bool IgnoreCheckInHand { get; private set; }

	private void Awake()
	{
		projector = GetComponent<Projector>();
		// Copying the material lets SetProjectorColor tint only this projector rather than every
		// user of the shared material.
		projector.material = new Material(projector.material);
		layerMask = 1073746945;
		projector.ignoreLayers = -1082659842;
	}

	public void Initialize(Action initialized = null)
	{
		// Reuses whatever Movable and RaycastTresholdDistance already hold, so set those
		// properties first; with Movable still null, Update keeps returning early.
		Initialize(Movable, RaycastTresholdDistance);
		initialized?.Invoke();
	}

	public void Initialize(IMovable movable, float raycastTresholdDistance = 0f)
	{
		Movable = movable;
		RaycastTresholdDistance = raycastTresholdDistance;
		Initialized = true;
	}

	public void SetProjectorColor(Color color)
	{
		if (projector != null)
		{
			projector.material.color = color;
		}
	}

	public void SetProjectorSize(float size)
	{
		if (projector != null)
		{
			projector.orthographicSize = size;
		}
	}

	public void SetIgnoreUpdate(bool ignoreUpdate)
	{
		this.ignoreUpdate = ignoreUpdate;
	}

	public void SetIgnoreAngleCheck(bool ignoreAngleCheck)
	{
		IgnoreAngleCheck = ignoreAngleCheck;
	}

	public void SetIgnoreCheckInHand(bool ignoreCheckInHand)
	{
		IgnoreCheckInHand = ignoreCheckInHand;
	}

	private void Update()
	{
		if (Movable == null || ignoreUpdate)
		{
			return;
		}
		// With checkIsProperMovableInContextOnly set, the player's active movable no longer
		// counts; only the context controller's current movable or IgnoreCheckInHand enables the
		// sight.
		if ((!checkIsProperMovableInContextOnly && Player.Me.ActiveMovable == Movable) || IsProperMovableInContext() || IgnoreCheckInHand)
		{
			base.transform.LookAt(base.transform.position.With(null, 0f));
			// The ray origin is the position adjusted by RaycastTresholdDistance; on a miss within
			// 2 units the clip planes keep their last values.
			Physics.Raycast(base.transform.position.With(null, base.transform.position.y - RaycastTresholdDistance), base.transform.forward, out hit, 2f, layerMask);
			if (hit.collider != null)
			{
				float distance = Vector3.Distance(base.transform.position, hit.point);
				// Example: a hit 1.5 units away with a threshold of 0.1 gives near 1.4 and far
				// 1.6, so only surfaces in that thin band receive the projection.
				float nearClip = distance - projectorClipTreshold;
				float farClip = distance + projectorClipTreshold;
				projector.nearClipPlane = nearClip;
				projector.farClipPlane = farClip;
			}
			if (IsProperAngle())
			{
				EnableSight();
			}
			else
			{
				DisableSight();
			}
		}
		else
		{
			DisableSight();
		}
	}

	private bool IsProperMovableInContext()
	{
		ContextStrategyController me = Singleton<ContextStrategyController>.Me;
		if (me.IsUseContextControll)
		{
			return me.CurrentMovable == Movable;
		}
		return false;
	}

	public void EnableSight()
	{
		if (!projector.enabled)
		{
			projector.enabled = true;
		}
	}

	public void DisableSight()
	{
		if (projector.enabled)
		{
			projector.enabled = false;
		}
	}

	private bool IsProperAngle()
	{
		if (IgnoreAngleCheck)
		{
			return true;
		}
		// The angle to Vector3.down is 180 when the object is upright, so 180 minus it is the
		// tilt. Example with min 30 and max 90: a tilt of 45 passes, a tilt of 20 fails, and a
		// tilt of 120 passes only if useMaxAngleForEnableSight is false.
		if (Vector3.Angle(Movable.gameObject.transform.up, Vector3.down) < 180f - minAngleForEnableSight)
		{
			if (!(Vector3.Angle(Movable.gameObject.transform.up, Vector3.down) > 180f - maxAngleForEnableSight))
			{
				return !useMaxAngleForEnableSight;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Clears the binding so Update returns early until the next Initialize, leaving the projector
	/// in whatever enabled state it last had.
	/// </summary>
	public void Deinitialize()
	{
		Movable = null;
		RaycastTresholdDistance = 0f;
		Initialized = false;
	}
}
