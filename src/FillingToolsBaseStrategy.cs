/*
 * Base for strategies that move a filling tool to a destination. ExecuteContext reads the filling
 * and move durations and the tilt angle from the strategy, then caches the tool, its movable and
 * the destination's FillingSnapController, adding one when absent. Subclasses run
 * FillingCoroutine, which tweens the tool's rigidbody to the snap pose and then invokes the
 * callback. OnComplete forces both tweens to their end and stops coroutines.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using Baking;

public abstract class FillingToolsBaseStrategy : BaseContextStrategy
{
	protected float Context_FillingDuration { get; set; }
	protected float Context_MoveDuration { get; set; }
	protected float Context_TargetAngle { get; set; }
	protected FillingSnapController FillingSnapController { get; set; }
	protected FillingDecorationTool FillingDecorationTool { get; set; }
	protected IMovable SourceMovable { get; set; }
	protected Tweener PositionTweener { get; set; }
	protected Tweener RotationTweener { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		Context_FillingDuration = GetFloatPropertyValue(strategy, "Context_FillingDuration");
		Context_MoveDuration = GetFloatPropertyValue(strategy, "Context_MoveDuration");
		Context_TargetAngle = GetFloatPropertyValue(strategy, "Context_TargetAngle");

		FillingSnapController = destData.GetComponent<FillingSnapController>();
		FillingDecorationTool = srcData.GetComponent<FillingDecorationTool>();
		SourceMovable = SrcData.GetComponent<IMovable>();

		if (FillingSnapController == null)
		{
			// Adding the controller here means GetFillingToolDestinationSetup always has a
			// controller to query.
			FillingSnapController = destData.gameObject.AddComponent<FillingSnapController>();
			FillingSnapController.SetCollider();
		}

		return this;
	}

	protected virtual IEnumerator FillingCoroutine(System.Action callback)
	{
		var destinationPosition = Vector3.zero;
		var destinationRotation = Quaternion.identity;
		GetFillingToolDestinationSetup(out destinationPosition, out destinationRotation);

		// IsMoving is reset both after the tweens and in OnComplete, so an interrupted move does
		// not leave it set.
		SourceMovable.IsMoving = true;

		PositionTweener = SourceMovable.PhysicsController.MoveRigidbody.DOMove(destinationPosition, Context_MoveDuration);
		RotationTweener = SourceMovable.PhysicsController.MoveRigidbody.DORotate(destinationRotation.eulerAngles, Context_MoveDuration);

		while (PositionTweener.IsPlaying() || RotationTweener.IsComplete())
		{
			yield return null;
		}

		SourceMovable.IsMoving = false;

		callback?.Invoke();
	}

	protected void GetFillingToolDestinationSetup(out Vector3 position, out Quaternion rotation)
	{
		var snapPosition = FillingSnapController.GetSnapPosition(FillingDecorationTool.transform.position);

		// A temporary GameObject serves as a scratch transform for building the rotation and is
		// destroyed before returning.
		GameObject tempGameObject = new GameObject();
		tempGameObject.transform.position = FillingDecorationTool.transform.position;
		tempGameObject.transform.LookAt(snapPosition);
		// Keeps only the yaw from LookAt, then tilts about the object's own right axis by
		// Context_TargetAngle. For example, a look rotation of (20, 90, 0) becomes (0, 90, 0), and
		// with an angle of 45 it becomes (45, 90, 0).
		tempGameObject.transform.rotation = Quaternion.Euler(Vector3.Scale(Vector3.up, tempGameObject.transform.rotation.eulerAngles));
		tempGameObject.transform.Rotate(Vector3.right * Context_TargetAngle, Space.Self);

		snapPosition = FillingDecorationTool.GetPositionForSnapping(snapPosition, tempGameObject.transform.rotation);
		rotation = tempGameObject.transform.rotation;

		position = snapPosition;

		Object.Destroy(tempGameObject);
	}

	protected override void OnComplete()
	{
		// Any exception is swallowed, so missing tweens or movable do not stop completion.
		try
		{
			base.OnComplete();

			SourceMovable.IsMoving = false;

			(SourceMovable as FillingDecorationTool)?.StopAllCoroutines();

			PositionTweener.Complete();
			RotationTweener.Complete();

			StopAllCoroutines();
		}
		catch { }
	}
}
