/*
 * Locks the player's view onto the destination through a Stand, moving the camera to a point
 * picked from the destination's camera settings. It can also blend depth of field toward a target
 * object. The strategy completes only when the stand's lock callback fires. GetCameraPoint chooses
 * a fixed or computed camera point, which CreateCameraPoint and CameraPosition place around the
 * target relative to the player. Temporary stand objects are destroyed in OnDestroy.
 */
using System.Linq;
using System;
using UnityEngine;

public class StandLockStrategy : BaseContextStrategy
{
	public float Context_LockTime { get; set; }
	public float Context_FromViewpoint { get; set; }
	public float Context_ForceCreateTemporaryStand { get; set; }
	public float Context_DisableDepthOfField { get; set; }
	public float Context_DepthOfFieldYOffset { get; set; }

	private IClickable _dstClickable;

	private Transform _cameraPoint;
	private Stand _stand;
	private bool _isTempStand;

	private GameObject _tempDofTarget;

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		// The lock time is scaled by the controller's global speed multiplier and is used for both
		// the lock and the depth-of-field blend.
		Context_LockTime = GetFloatPropertyValue(strategy, "Context_LockTime") * ContextStrategyController.Me.ContextsSpeedMutlipier;
		Context_FromViewpoint = GetFloatPropertyValue(strategy, "Context_FromViewpoint");
		Context_ForceCreateTemporaryStand = GetFloatPropertyValue(strategy, "Context_ForceCreateTemporaryStand");
		Context_DisableDepthOfField = GetFloatPropertyValue(strategy, "Context_DisableDepthOfField");
		Context_DepthOfFieldYOffset = GetFloatPropertyValue(strategy, "Context_DepthOfFieldYOffset");

		_dstClickable = DestData.GetComponent<IClickable>();

		// With no forced temporary stand and a destination of none of these types, it is marked
		// finished; only a movable tool, which gets a temporary stand, goes on into the lock below.
		if (Mathf.Approximately(Context_ForceCreateTemporaryStand, 0f) && 
			((_dstClickable as ProductPart) == null && 
				(_dstClickable as Stand) == null && 
				DestData.GetComponent<Baking.BakingOvenController>() == null && 
				(_dstClickable as Skewer == null) && 
				_dstClickable as CookingNinjaMinigameTrigger == null
		    ))
		{
			Initialize(true);
			if ((_dstClickable as MovableTool) == null)
			{
				return this;
			}
		}

		// _cameraPoint must exist before GetCameraPoint, because flexible settings position this
		// same object and return it. It is parented to the destination afterwards.
		_cameraPoint = new GameObject().transform;
		Transform cam = GetCameraPoint(srcData, destData);
		_cameraPoint.SetParent(destData.transform);

		// The depth-of-field target starts at the destination's position raised by the configured
		// Y offset.
		_tempDofTarget = new GameObject();
		_tempDofTarget.transform.position = DestData.transform.position + new Vector3(0f, Context_DepthOfFieldYOffset, 0f);

		RaycastHit raycastHit;

		// With Context_FromViewpoint on, a ray is cast from the screen centre against layer 30
		// only (mask 1 << 30). A hit keeps the current camera rotation and moves the
		// depth-of-field target to the hit point; a miss leaves both unchanged.
		if (Context_FromViewpoint > 0f && Physics.Raycast(Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2, Screen.height / 2)), out raycastHit, float.PositiveInfinity, 1 << 30))
		{
			// This writes to the transform GetCameraPoint returned, which can be a settings'
			// CameraPoint or the destination's DefaultCameraSettings rather than _cameraPoint.
			cam.rotation = FpsCamera.Me.transform.rotation;

			_tempDofTarget.transform.position = raycastHit.point;
		}

		_cameraPoint.position = cam.position;
		_cameraPoint.rotation = cam.rotation;

		// A forced stand, a product part or a movable tool gets a new temporary stand at the
		// destination's pose. _isTempStand marks it for OnDestroy. Every other destination uses
		// its own Stand component.
		if (Context_ForceCreateTemporaryStand > 0 || (_dstClickable as ProductPart) != null || (_dstClickable as MovableTool) != null)
		{
			Stand tempStand = Game.KitchenServices.Stands.CreateTemporaryStand();

			tempStand.transform.position = DestData.transform.position;
			tempStand.transform.rotation = DestData.transform.rotation;

			_stand = tempStand;
			_isTempStand = true;
		}
		else
		{
			_stand = DestData.GetComponent<Stand>();
		}

		// Any nonzero Context_DisableDepthOfField skips the depth-of-field blend.
		if (!Convert.ToBoolean(Context_DisableDepthOfField))
		{
			_stand.LerpDof(_tempDofTarget.transform, 16f, Context_LockTime);
		}

		IsInitialized = true;

		// When the lock finishes, the camera point object is destroyed, the callback runs and the
		// strategy completes, in that order.
		_stand.Lock(_cameraPoint, () =>
		{
			if (_cameraPoint != null)
			{
				Destroy(_cameraPoint.gameObject);
			}

			if (callback != null)
			{
				callback();
			}

			Strategy.Complete();
		}, Context_LockTime);

		return this;
	}

	/// <summary>
	/// Settings that match the source's type are checked first; groups are consulted only when no
	/// type setting matches. A match count above one logs an error and returns the default point.
	/// Exactly one match returns its fixed CameraPoint, or a computed point when it is flexible. No
	/// match at all also returns DefaultCameraSettings.
	/// </summary>
	private Transform GetCameraPoint(ContextObjectData srcData, ContextObjectData destData)
	{
		var sortedByType = destData.CameraTypeSettings.Where((x) =>
		{
			return x.Type == srcData.Type;
		}).Select(x => x);

		if (sortedByType != null && sortedByType.Any())
		{
			if (sortedByType.Count() > 1)
			{
				Debug.LogErrorFormat("Found too many camera settings for a certain type: {0} - {1} -> {2}\nReturn default camera settings", destData.Type, srcData.ToString(), destData.ToString());
				return destData.DefaultCameraSettings;
			}
			else if (sortedByType.Count() == 1)
			{
				ContextTypeCameraData data = sortedByType.First();

				if (!data.IsFlexible)
				{
					return data.CameraPoint;
				}

				return CreateCameraPoint(_cameraPoint, destData, data);
			}
		}
		else
		{
			var sortedByGroup = destData.CameraGroupsSettings.Where((value) =>
			{
				return srcData.Groups.IsGroupCorrect(value.Group);
			}).Select(value => value);

			if (sortedByGroup != null && sortedByGroup.Any())
			{
				if (sortedByGroup.Count() > 1)
				{
					Debug.LogErrorFormat("Found too many camera settings for a certain group: {0} - {1} -> {2}\nReturn default camera settings", destData.Type, srcData.ToString(), destData.ToString());
					return destData.DefaultCameraSettings;
				}
				else if (sortedByGroup.Count() == 1)
				{
					ContextGroupCameraData data = sortedByGroup.First();

					if (!data.IsFlexible)
					{
						return data.CameraPoint;
					}

					return CreateCameraPoint(_cameraPoint, destData, data);
				}
			}
		}

		return destData.DefaultCameraSettings;
	}

	/// <summary>
	/// The point is aimed at the setting's CameraPosition, or at the default when that is null. It
	/// is offset sideways by Width and raised by Height, then turned to look at the target. With no
	/// target at all, the point is returned unmoved.
	/// </summary>
	private Transform CreateCameraPoint(Transform point, ContextObjectData destData, BaseContextCameraData data)
	{
		Transform targetPosition = data.CameraPosition != null ? data.CameraPosition : destData.DefaultCameraSettings;

		if (targetPosition != null)
		{
			Vector3 pos = CameraPosition(targetPosition.position, data.Width);

			point.position = new Vector3(pos.x, pos.y + data.Height, pos.z);

			point.LookAt(targetPosition.position);
		}

		return point;
	}

	/// <summary>
	/// Returns c moved r units horizontally back toward the player. With the player at the origin
	/// and c at (0,0,10), the yaw is 0 and y is 90, so the rotated right vector is (0,0,-1). An r
	/// of 2 then gives (0,0,8).
	/// </summary>
	public Vector3 CameraPosition(Vector3 c, float r)
	{
		Vector3 from = c - Player.Me.transform.position;
		float y = Quaternion.FromToRotation(Vector3.forward, from).eulerAngles.y + 90f;
		return c + Quaternion.AngleAxis(y, Vector3.up) * Vector3.right * r;
	}

	/// <summary>
	/// Only a temporary stand is destroyed here, together with the depth-of-field target object.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (_isTempStand)
		{
			Destroy(_stand.gameObject);
			Destroy(_tempDofTarget);
		}
	}
}
