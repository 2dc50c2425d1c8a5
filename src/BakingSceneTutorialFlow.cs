/*
 * Runs a cutscene-style tutorial as a queue of step components. Show records a completion callback
 * and, if any steps are set, does the following: it prepares every step, shows the tutorial UI,
 * swaps the player object for the flow object, locks kitchen input and enqueues the steps in list
 * order. Each step is started with HandleOnStepFinished as its callback. That callback either
 * advances at once or waits for a left click that Update detects. When the queue empties, or
 * Cancel is pressed, the two finish halves restore the player and input, then fire both the
 * callback and the Finished event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using UnityEngine;
using LanleTix;
using Object = UnityEngine.Object;

public class BakingSceneTutorialFlow : TemporalSingleton<BakingSceneTutorialFlow>
{
	[SerializeField]
	private List<BaseBakingSceneTutorialFlowStep> flowSteps;

	[SerializeField]
	private GameObject flowGameObject;

	public bool IsFlowActive
	{
		get;
		private set;
	}

	private BaseBakingSceneTutorialFlowStep CurrentStep
	{
		get;
		set;
	}

	private Queue<BaseBakingSceneTutorialFlowStep> StepsToExecute
	{
		get;
		set;
	}

	private Action FinishedCallback
	{
		get;
		set;
	}

	private bool IsWaitingForNextStepInput
	{
		get;
		set;
	}

	public event Action Finished;

	public void Show(Action finishedCallback)
	{
		IsFlowActive = true;
		FinishedCallback = finishedCallback;
		TriggerShow();
	}

	/// <summary>
	/// With steps left this only starts the next one. On an empty queue it finishes synchronously,
	/// running both finish halves back to back without a fade.
	/// </summary>
	public void GoToNextStep()
	{
		if (StepsToExecute.Count > 0)
		{
			ProcessToNextStep();
			return;
		}
		Game.UIFacade.HideBakingTutorialSceneFlowUI();
		FinishFlowFirstStep();
		FinishFlowLastStep();
	}

	/// <summary>
	/// The left click is checked first, so a click and a Cancel in the same frame while waiting
	/// only advance the flow. Cancel stops the running step so its callback cannot advance the
	/// flow, then empties the queue. It hands both finish halves to the fade controller instead of
	/// calling them directly.
	/// </summary>
	protected virtual void Update()
	{
		if (IsWaitingForNextStepInput && Game.Input.LeftClick.GetButtonDown())
		{
			IsWaitingForNextStepInput = false;
			GoToNextStep();
		}
		else if (Game.Input.Cancel.GetButtonDown() && IsFlowActive)
		{
			CurrentStep.Stop();
			IsWaitingForNextStepInput = false;
			StepsToExecute.Clear();
			GUIKitchen.Me.FadeController.FadeOutIn(FinishFlowFirstStep, FinishFlowLastStep, 0.5f);
		}
	}

	/// <summary>
	/// With an empty step list the flow ends here without touching the UI, the player or input, but
	/// it still reports completion.
	/// </summary>
	private void TriggerShow()
	{
		if (flowSteps.Count < 1)
		{
			IsFlowActive = false;
			FinishedCallback?.Invoke();
			this.Finished?.Invoke();
			return;
		}
		flowSteps.ForEach(delegate(BaseBakingSceneTutorialFlowStep element)
		{
			element.Prepare();
		});
		Game.UIFacade.ShowBakingTutorialSceneFlowUI();
		// The player object and the flow object are swapped only when a player instance exists;
		// input is locked either way.
		if (Player.Me != null)
		{
			Player.Me.gameObject.SetActive(value: false);
			flowGameObject.SetActive(value: true);
		}
		Game.KitchenServices.KitchenInput.IsLocked = true;
		Game.KitchenServices.KitchenInput.SetCursor(false, true);
		Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
		StepsToExecute = new Queue<BaseBakingSceneTutorialFlowStep>();
		flowSteps.ForEach(delegate(BaseBakingSceneTutorialFlowStep element)
		{
			StepsToExecute.Enqueue(element);
		});
		GoToNextStep();
	}

	private void FinishFlowFirstStep()
	{
		Game.UIFacade.HideBakingTutorialSceneFlowUI();
		if (Player.Me != null)
		{
			Player.Me.gameObject.SetActive(value: true);
			flowGameObject.SetActive(value: false);
		}
	}

	private void FinishFlowLastStep()
	{
		Game.KitchenServices.KitchenInput.IsLocked = false;
		Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
		IsFlowActive = false;
		FinishedCallback?.Invoke();
		this.Finished?.Invoke();
	}

	/// <summary>
	/// The tutor UI visibility is set per step before it starts, from the step's ShowTutorialUI
	/// flag.
	/// </summary>
	private void ProcessToNextStep()
	{
		CurrentStep = StepsToExecute.Dequeue();
		if (CurrentStep.ShowTutorialUI)
		{
			Game.UIFacade.ShowBakingTutorialSceneFlowTutorUI();
		}
		else
		{
			Game.UIFacade.HideBakingTutorialSceneFlowTutorUI();
		}
		CurrentStep.TriggerStep(HandleOnStepFinished);
	}

	private void HandleOnStepFinished()
	{
		if (CurrentStep.WaitForPlayerInput)
		{
			IsWaitingForNextStepInput = true;
		}
		else
		{
			GoToNextStep();
		}
	}

	[ContextMenu("Trigger Show")]
	private void EDITOR_TriggerShow()
	{
		Show(null);
	}
}
