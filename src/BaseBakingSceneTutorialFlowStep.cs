/*
 * Contract for tutorial flow steps. IsFinished starts true until a step marks itself running.
 */
using System;
using UnityEngine;

public abstract class BaseBakingSceneTutorialFlowStep : MonoBehaviour
{
	public bool IsFinished
	{
		get;
		protected set;
	} = true;


	public abstract bool WaitForPlayerInput
	{
		get;
	}

	public abstract bool ShowTutorialUI
	{
		get;
	}

	public abstract void Prepare();

	public abstract void TriggerStep(Action finishedCallback);

	public abstract void Stop();
}
