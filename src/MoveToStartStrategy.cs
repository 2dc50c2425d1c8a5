/*
 * Moves the source onto the destination's start point for the source's type, in one of two modes.
 * In render-bounds mode, the target is the top centre of the destination's bounds, raised by the
 * source's middle dimension. In the other mode, the target is the start point plus a Y offset.
 * That mode also moves the start transform there, and OnDestroy puts it back. During the tween,
 * the source is marked moving, and collisions can optionally be disabled. On completion, those
 * settings are restored, the rotation can be reset, and the strategy completes.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class MoveToStartStrategy : BaseContextStrategy {
	private Vector3 originalStartPosition;

	public float Context_MoveTime { get; set; }

	public float Context_AddStartYPos { get; set; }

	public float Context_UseRenderBounds { get; set; }

	public float Context_SourceDisableDetectCollisions { get; set; }

	public float Context_ResetRotation { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null) {
		base.ExecuteContext(srcData, destData, strategy, callback);
		Context_MoveTime = GetFloatPropertyValue(strategy, "Context_MoveTime") * LanleTix.Singleton<ContextStrategyController>.Me.ContextsSpeedMutlipier;
		Context_AddStartYPos = GetFloatPropertyValue(strategy, "Context_AddStartYPos");
		Context_UseRenderBounds = GetFloatPropertyValue(strategy, "Context_UseRenderBounds");
		Context_SourceDisableDetectCollisions = GetFloatPropertyValue(strategy, "Context_SourceDisableDetectCollisions");
		Context_ResetRotation = GetFloatPropertyValue(strategy, "Context_ResetRotation");
		IMovable srcMovable = SrcData.GetComponent<IMovable>();
		Vector3 yOffset = new Vector3(0f, Context_AddStartYPos, 0f);
		Transform startPosition = DestData.GetStartPosition(SrcData.Type);
		Vector3 position = startPosition.position;
		Vector3 localPosition = startPosition.localPosition;
		IPhysicsObject srcPhysicsObject = SrcData.GetComponent<IPhysicsObject>();
		Rigidbody srcRigidbody = SrcData.GetComponent<Rigidbody>();
		// Collisions are changed only when the flag is positive. The completion delegate uses the
		// same conditions, so the same component is re-enabled.
		if (Context_SourceDisableDetectCollisions > 0f && srcPhysicsObject != null) {
			srcPhysicsObject.SetDetectCollisions(false);
		}
		else if (Context_SourceDisableDetectCollisions > 0f && srcRigidbody != null) {
			srcRigidbody.detectCollisions = false;
		}
		Vector3 endValue;
		if (Context_UseRenderBounds > 0f) {
			IMovable destMovable = DestData.GetComponent<IMovable>();
			Container container = destMovable as Container;
			Bounds bounds = default(Bounds);
			if (container) {
				// For a container, the bounds come from the taller of the container itself and its
				// highest part.
				bounds = ContainerOverallBounds(container);
			}
			else if (destMovable != null) {
				bounds = destMovable.PhysicsController.CurrentMesh.bounds;
			}
			Vector3 max = bounds.max;
			Vector3 topCenter = new Vector3(bounds.center.x, max.y, bounds.center.z);
			// A start point more than 0.05 off the top centre in X or Z wins. Adding (position -
			// topCenter) cancels topCenter entirely, so the target becomes position + yOffset,
			// including the start point's own height.
			bool isOffCenter = Mathf.Abs(topCenter.x - position.x) > 0.05f || Mathf.Abs(topCenter.z - position.z) > 0.05f;
			Bounds srcBounds = srcMovable.PhysicsController.CurrentMesh.bounds;
			Vector3 lossyScale = srcMovable.PhysicsController.CurrentRenderer.transform.lossyScale;
			// Mesh bounds are in mesh space, so the size is scaled by the renderer's lossyScale.
			// The centre is not scaled, and only the size is used below.
			srcBounds = new Bounds(srcBounds.center, Vector3.Scale(srcBounds.size, lossyScale));
			endValue = topCenter + yOffset + (isOffCenter ? (position - topCenter) : Vector3.zero);
			if (container) {
				// For container destinations, the scaled mesh bounds are replaced by the source's
				// LocalSpaceBounds.
				srcBounds = srcMovable.LocalSpaceBounds;
			}
			float x = srcBounds.size.x;
			float y = srcBounds.size.y;
			float z = srcBounds.size.z;
			// Picks the median of the three sizes. For example, a size of (0.2, 0.5, 0.3) gives
			// 0.3, because neither y nor x lies between the other two.
			float middleSize = (((!(x <= y) || !(y <= z)) && (!(z <= y) || !(y <= x))) ? ((!(y <= x) || !(x <= z)) && (!(z <= x) || !(x <= y)) ? z : x) : y);
			endValue.y += middleSize;
		}
		else {
			// The start transform's local position is saved before the start transform is moved.
			// OnDestroy restores it only in this mode, which it tests as Context_UseRenderBounds
			// == 0.
			originalStartPosition = localPosition;
			endValue = position + yOffset;
			startPosition.position = endValue;
		}
		srcMovable.IsMoving = true;
		srcMovable.PhysicsController.MoveRigidbody.DOMove(endValue, Context_MoveTime).SetUpdate(LanleTix.Singleton<ContextStrategyController>.Me.UseUnscaledTime).OnComplete(delegate {
			if (Context_SourceDisableDetectCollisions > 0f && srcPhysicsObject != null) {
				srcPhysicsObject.SetDetectCollisions(true);
			}
			else if (Context_SourceDisableDetectCollisions > 0f && srcRigidbody != null) {
				srcRigidbody.detectCollisions = true;
			}
			srcMovable.IsMoving = false;
			callback?.Invoke();
			IsInitialized = true;
			if (Context_ResetRotation > 0f) {
				// The identity rotation is applied after the callback runs and before Complete.
				srcMovable.gameObject.transform.localRotation = Quaternion.identity;
			}
			strategy.Complete();
		});
		return this;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (IsDestData && Context_UseRenderBounds == 0f) {
			DestData.GetStartPosition(SrcData.Type).localPosition = originalStartPosition;
		}
	}

	private Bounds ContainerOverallBounds(Container container) {
		MovablePhysics physicsController = container.PhysicsController;
		System.Collections.Generic.List<ProductPart> parts = container.parts;
		if (parts == null || parts.Count == 0) {
			return physicsController.CurrentRenderer.bounds;
		}
		// Keeps the part with the highest myRenderer top. On a tie, the later part wins because
		// the comparison is strict.
		ProductPart productPart = parts.Aggregate((ProductPart current, ProductPart next) => (!(current.myRenderer.bounds.max.y > next.myRenderer.bounds.max.y)) ? next : current);
		// The chosen part is compared through its physics controller's renderer, and the
		// container's own bounds are returned when they reach higher.
		if (productPart.PhysicsController.CurrentRenderer.bounds.max.y < physicsController.CurrentRenderer.bounds.max.y) {
			return physicsController.CurrentRenderer.bounds;
		}
		return productPart.PhysicsController.CurrentRenderer.bounds;
	}
}
