/*
 * Mirrors the final step in reverse: it snaps an object to an initial marker and tweens it into
 * the pose the clip has at time zero. TriggerStep samples the clip's first frame, records the
 * resulting transform as the destination, teleports the object to the marker and disables the
 * animator. It then tweens position and rotation back with equal delay and duration, ignoring time
 * scale. The move tween re-enables the animator and reports completion. Stop kills both tweens
 * before they can call back.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BakingSceneTutorialFlowInitialStep : BaseBakingSceneTutorialFlowStep
{
	[SerializeField]
	private Animator animatorToDisable;

	[SerializeField]
	private AnimationClip movingObjectAnimationClip;

	[SerializeField]
	private GameObject movingObject;

	[SerializeField]
	private GameObject movingObjectInitialPosition;

	[SerializeField]
	private float movementDelay = 1f;

	[SerializeField]
	private float movementTime = 3f;

	public override bool WaitForPlayerInput => false;

	public override bool ShowTutorialUI => false;

	private Tweener MoveTweener
	{
		get;
		set;
	}

	private Tweener RotateTweener
	{
		get;
		set;
	}

	public override void Prepare()
	{
	}

	public override void TriggerStep(Action finishedCallback)
	{
		animatorToDisable.enabled = true;
		// The pose read right after sampling frame zero becomes the tween destination, so the
		// object must be moved to the marker only after this read.
		movingObjectAnimationClip.SampleAnimation(animatorToDisable.gameObject, 0f);
		Vector3 position = movingObject.transform.position;
		Quaternion rotation = movingObject.transform.rotation;
		Vector3 initialPosition = movingObjectInitialPosition.transform.position;
		Quaternion initialRotation = movingObjectInitialPosition.transform.rotation;
		movingObject.transform.position = initialPosition;
		movingObject.transform.rotation = initialRotation;
		animatorToDisable.enabled = false;
		MoveTweener = movingObject.transform.DOMove(position, movementTime).SetDelay(movementDelay).SetUpdate(UpdateType.Normal, isIndependentUpdate: true)
			.OnComplete(delegate
			{
				animatorToDisable.enabled = true;
				finishedCallback?.Invoke();
			});
		RotateTweener = movingObject.transform.DORotate(rotation.eulerAngles, movementTime).SetDelay(movementDelay).SetUpdate(UpdateType.Normal, isIndependentUpdate: true);
	}

	public override void Stop()
	{
		MoveTweener.Kill();
		RotateTweener.Kill();
	}
}
