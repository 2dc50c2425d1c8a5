/*
 * Flow step driven by an animator trigger. It waits for a named animator state before showing a
 * localized tutor message and hint, then reports completion. The flow then waits for a left click,
 * because WaitForPlayerInput is true. Without an animator the step reports completion at once.
 * Stop clears the stored callback, so a coroutine still running can finish but no longer advances
 * the flow.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

public class BakingSceneTutorialFlowStep : BaseBakingSceneTutorialFlowStep
{
	[SerializeField]
	private string tutorHeaderLocalizationKey;

	[SerializeField]
	private string tutorMessageLocalizationKey;

	[SerializeField]
	private Animator flowAnimator;

	[SerializeField]
	private int animationsLayer;

	[SerializeField]
	private string stepTrigger;

	[SerializeField]
	private string stepFinishedAnimationName;

	public override bool WaitForPlayerInput => true;

	public override bool ShowTutorialUI => true;

	private Action FinishedCallback
	{
		get;
		set;
	}

	public override void Prepare()
	{
	}

	public override void TriggerStep(Action finishedCallback)
	{
		FinishedCallback = finishedCallback;
		// Without an animator, IsFinished becomes true and the callback is called synchronously
		// inside TriggerStep.
		if (flowAnimator != null)
		{
			base.IsFinished = false;
			flowAnimator.SetTrigger(stepTrigger);
			Game.UIFacade.HideShowBakingTutorSceneFlowMessage();
			StartCoroutine(WaitForStepFinishedAnimationCoroutine());
		}
		else
		{
			base.IsFinished = true;
			FinishedCallback?.Invoke();
		}
	}

	public override void Stop()
	{
		FinishedCallback = null;
	}

	/// <summary>
	/// Polls once per frame until the current state on the configured layer has the expected name.
	/// If that state is never reached, the callback never fires and the flow only moves on through
	/// Cancel.
	/// </summary>
	private IEnumerator WaitForStepFinishedAnimationCoroutine()
	{
		base.IsFinished = false;
		while (!flowAnimator.GetCurrentAnimatorStateInfo(animationsLayer).IsName(stepFinishedAnimationName))
		{
			yield return null;
		}
		Game.UIFacade.ShowBakingTutorSceneFlowMessage(tutorHeaderLocalizationKey, tutorMessageLocalizationKey);
		Game.UIFacade.ShowBakingTutorSceneFlowHint();
		base.IsFinished = true;
		FinishedCallback?.Invoke();
	}
}
