/*
 * Moves an object from its pose at the end of an animation clip to a target marker, as a flow step
 * that needs no click and no tutor UI. Prepare must run first, because TriggerStep tweens toward
 * the pose Prepare recorded. TriggerStep samples the clip's last frame and disables the animator
 * so the tweens drive the transform. Position and rotation tweens share the same delay and
 * duration, ignore time scale, and only the move tween re-enables the animator and reports
 * completion. Stop kills both tweens, so the completion callback does not run.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BakingSceneTutorialFlowFinalStep : BaseBakingSceneTutorialFlowStep
{
	[SerializeField]
	private Animator animatorToDisable;

	[SerializeField]
	private AnimationClip movingObjectAnimationClip;

	[SerializeField]
	private GameObject movingObject;

	[SerializeField]
	private GameObject movingObjectTargetPosition;

	[SerializeField]
	private float movementDelay = 1f;

	[SerializeField]
	private float movementTime = 3f;

	public override bool WaitForPlayerInput => false;

	public override bool ShowTutorialUI => false;

	private Vector3 TargetPosition
	{
		get;
		set;
	}

	private Quaternion TargetRotation
	{
		get;
		set;
	}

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
		TargetPosition = movingObjectTargetPosition.transform.position;
		TargetRotation = movingObjectTargetPosition.transform.rotation;
	}

	public override void TriggerStep(Action finishedCallback)
	{
		animatorToDisable.enabled = true;
		// Sampling at the clip's full length puts the animated object in the clip's final pose
		// before its transform is read.
		movingObjectAnimationClip.SampleAnimation(animatorToDisable.gameObject, movingObjectAnimationClip.length);
		Vector3 position = movingObject.transform.position;
		Quaternion rotation = movingObject.transform.rotation;
		movingObject.transform.position = position;
		movingObject.transform.rotation = rotation;
		// The animator stays off during the tweens; otherwise it would overwrite the transform
		// every frame.
		animatorToDisable.enabled = false;
		MoveTweener = movingObject.transform.DOMove(TargetPosition, movementTime).SetDelay(movementDelay).SetUpdate(UpdateType.Normal, isIndependentUpdate: true)
			.OnComplete(delegate
			{
				animatorToDisable.enabled = true;
				finishedCallback?.Invoke();
			});
		RotateTweener = movingObject.transform.DORotate(TargetRotation.eulerAngles, movementTime).SetDelay(movementDelay).SetUpdate(UpdateType.Normal, isIndependentUpdate: true);
	}

	public override void Stop()
	{
		MoveTweener.Kill();
		RotateTweener.Kill();
	}
}
