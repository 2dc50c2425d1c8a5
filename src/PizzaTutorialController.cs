/*
 * Runs the pizza tutorial as a chain of quest phases collected from child objects in Init.
 * StartTutorial applies setup tasks, counts the play in PlayerPrefs on a fresh start, and starts
 * either a restored phase or the first one. StartPhase instantiates the phase and blocks movement,
 * then within the quest panel routines saves, begins the phase and subscribes to its events. Each
 * finished phase starts the next one by ID until none is left, which ends the tutorial. The nested
 * save pack stores the finished flag, play count and phase ID, and after loading it resumes the
 * phase once the game is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Baking;
using CS.CookingSchool;
using CS.Quests;

using LanleTix;

using Pizza;

public class PizzaTutorialController : TemporalSingleton<PizzaTutorialController>, ISaveable
{
	public event Action<QuestStep> SingleQuestStepFinished;

	[SerializeField] private GameObject tutorialPrepareTasksParent = null;
	[SerializeField] private List<IFirstPlaySetupElement> tutorialSetupTasks = null;

	[Header("[ Debug View ]")]

	[SerializeField, ReadOnly] private QuestPhase currentPhaseInstance = null;

	public const string TutorialSavePath = "/PT";
    /// <summary>
    /// Stays -1 until a fresh StartTutorial or a loaded save sets it; it forms part of each phase
    /// save name.
    /// </summary>
    public int CurrentPlayCount { get; private set; } = -1;

    public bool Active => this.currentPhaseInstance != null;
	public QuestPhase CurrentPhase => this.currentPhaseInstance;

	public bool IsTutorialFinished { get; set; } = false;
	private QuestPhase[] Phases { get; set; }

	// ISaveable
	public bool SaveInDefaultSave => false;
	public int SavePriority => 0;

	//========================================
	// UNITY

	[ContextMenu("Prepare Tutorial")]
	public void PrepareTutorial()
	{
		if (this.tutorialPrepareTasksParent == null)
		{
			return;
		}

		var prepareTasks = this.tutorialPrepareTasksParent.GetComponentsInChildren<ICookSchoolTaskSetupElement>();
		foreach (var task in prepareTasks)
		{
			task.Apply();
		}
	}

	[ContextMenu("Test it")]
	public void StartTutorial(bool fromSave = false)
	{
		if (this.IsTutorialFinished)
		{
			return;
		}

		// On a resumed start only tasks flagged ApplyAfterLoad run again; on a fresh start every
		// task runs.
		foreach (var task in this.tutorialSetupTasks)
		{
			if (fromSave == true)
			{
				if (task.ApplyAfterLoad == true)
				{
					task.Apply();
				}
			}
			else
			{
				task.Apply();
			}
		}

		if (fromSave == false)
		{
            // Stored in PlayerPrefs outside the save; a stored 2 becomes 3 and is written back, so
            // each fresh start gets new save names.
            this.CurrentPlayCount = PlayerPrefs.GetInt("PizzaTutorialPlayCount", 0);
            this.CurrentPlayCount++;
            PlayerPrefs.SetInt("PizzaTutorialPlayCount",this.CurrentPlayCount);
        }

		// After a load, StartAfterLoad sets this to the saved phase template; otherwise the first
		// child phase starts.
		if (this.CurrentPhase != null)
			this.StartPhase(this.CurrentPhase);
		else
			this.StartPhase(this.Phases[0]);

		QuestsPanel.Me.Show();
	}

	public QuestPhase GetPhase(int lessonId)
	{
		return this.Phases.FirstOrDefault(x => x.ID == lessonId);
	}

	public QuestPhase NextPhase(int lessonId)
	{
		// Stops one short of the end so i + 1 stays in range. The last phase, or an unknown ID,
		// yields null, and the tutorial ends.
		for (int i = 0; i < this.Phases.Length - 1; ++i)
		{
			if (this.Phases[i].ID == lessonId)
			{
				return this.Phases[i + 1];
			}
		}

		return null;
	}

	public void SkipTutorial()
	{
		QuestsPanel.Me.Hide();
		this.IsTutorialFinished = true;
	}
	public void EndCurrentStep()
	{
		this.CurrentPhase?.EndCurrentStep();
	}

	public void SetCurrentPhaseInstance(QuestPhase desiredPhase = null)
	{
		this.currentPhaseInstance = desiredPhase;
	}

	protected override void Init()
	{
		base.Init();

		// Includes inactive children; child order sets the phase sequence that NextPhase follows.
		this.Phases = this.GetComponentsInChildren<QuestPhase>(true);
		this.tutorialSetupTasks = this.GetComponents<IFirstPlaySetupElement>().ToList();

		// register to save
		Game.SaveLoadManager.RegisterToSave(this);
	}

	protected override void OnSingletonDestroy()
	{
		base.OnSingletonDestroy();
		// unregister from save
		Game.SaveLoadManager.UnregisterFromSave(this);
	}

	//========================================
	// ISaveable

	public ISavePack SaveYourself()
	{
		// Returned empty; BeforeSave fills its fields from the live controller.
		return new PizzaTutorialControllerSave();
	}

	//========================================
	// PRIVATE

	private void StartPhase(QuestPhase phaseTemplate, int startTaskIndex = 0)
	{
		if (phaseTemplate == null)
		{
			return;
		}

		// instantiate phase instance
		this.currentPhaseInstance = Instantiate(phaseTemplate);

		this.DisablePlayerMovement();

        // Movement stays disabled until the end callback given to ShowHideRoutine re-enables it.
        Game.Coroutines.StartCoroutine(QuestsPanel.Me.HideRoutine(
				// start routine
				GUISavingInfo.Me.ShowHideRoutine(QuestsPanel.Me.ShowRoutine(null), () =>
				{
					// save pizza tutorial phase
					this.SaveCurrentPhaseInstance();

					// start phase
					QuestsPanel.Me.ResetPanel(this.CurrentPhase.PhaseDescriptionID);
					this.currentPhaseInstance.Begin();
					// Subscribed on each new instance, so that phase's end and step events reach
					// OnPhaseFinished and HandleOnSingleStepFinished.
					this.currentPhaseInstance.OnPhaseEnd += OnPhaseFinished;
					this.currentPhaseInstance.SingleStepFinished += this.HandleOnSingleStepFinished;
				},
				// task end routine
				() =>
				{
					this.EnablePlayerMovement();
				})));
	}

	private void DisablePlayerMovement()
	{
		Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
	}

	private void EnablePlayerMovement()
	{
		Game.KitchenServices.KitchenInput.PlayerMovementEnabled = true;
	}

	// SAVE
	private void SaveCurrentPhaseInstance()
	{
		try
		{
			// Play 3 at phase 2 gives the name PT_3_2 under /PT. Exceptions are logged rather than
			// passed on, so a failed save does not stop the phase from starting.
			Game.SaveLoadManager.Save($"PT_{this.CurrentPlayCount}_{this.CurrentPhase.ID}", "/PT");
			Game.SaveLoadManager.QuickSave();
		}
		catch (Exception e)
		{
			Debug.LogError($"Fatal Error. Failed to create save for tutorial phase.\nError message: {e.Message}.\nError stack trace: {e.StackTrace}");
		}
	}

	private void OnPhaseFinished(QuestPhase finished)
	{
		this.StartNextPhase(finished);
	}

	private void StartNextPhase(QuestPhase finished)
	{
		var phase = this.NextPhase(finished.ID);

		if (phase == null)
		{
			this.EndTutorial();
			return;
		}

		this.StartPhase(phase);
	}

	private void EndTutorial()
	{
        // The state is cleared in the hide callback, after the tutorial message controller
        // finishes hiding.
        TemporalSingleton<PizzaUI>.Me?.TutorialMessageController.Hide(() =>
        {
            Debug.Log(message: "Pizza tutorial finished.");
            this.currentPhaseInstance = null;
            this.IsTutorialFinished = true;
            QuestsPanel.Me.Hide();
        });
	}

	private void HandleOnSingleStepFinished(QuestStep questStep)
	{
		QuestsPanel.Me.EndStep(questStep);
		this.SingleQuestStepFinished?.Invoke(questStep);
	}

	public class PizzaTutorialControllerSave : ISavePack
	{
		public int currentPhaseID = -1;
		public int CurrentPlayCount = -1;
		public bool isTutorialFinished = false;

		public bool BinaryData(out int id, out byte[] data)
		{
			// Returns false with no data; this pack has no binary part, and DeserializeBinary
			// ignores its input.
			id = int.MinValue;
			data = null;

			return false;
		}

		public void DeserializeBinary(Dictionary<int, byte[]> data)
		{

		}

		public void BeforeSave()
		{
			this.isTutorialFinished = TemporalSingleton<PizzaTutorialController>.Me.IsTutorialFinished;
			this.CurrentPlayCount = TemporalSingleton<PizzaTutorialController>.Me.CurrentPlayCount;

			// Without a running phase, currentPhaseID keeps -1, which AfterLoad treats as nothing
			// to resume.
			if (TemporalSingleton<PizzaTutorialController>.Me.CurrentPhase != null)
			{
				this.currentPhaseID = TemporalSingleton<PizzaTutorialController>.Me.CurrentPhase.ID;
			}
		}

		public void AfterLoad()
		{
			if (TemporalSingleton<PizzaTutorialController>.Me == null)
			{
				return;
			}

			TemporalSingleton<PizzaTutorialController>.Me.IsTutorialFinished = this.isTutorialFinished;
			TemporalSingleton<PizzaTutorialController>.Me.CurrentPlayCount = this.CurrentPlayCount;

			// Resumes only an unfinished tutorial that has a recorded phase.
			if (this.isTutorialFinished == false && this.currentPhaseID >= 0)
			{
				Game.Coroutines.StartCoroutine(this.StartAfterLoad());
			}
		}

		private IEnumerator StartAfterLoad()
		{
			QuestsPanel.Me.Hide();

			// Waits one frame at a time until the game is running before restoring the phase.
			while (GameManager.DuringGame == false)
			{
				yield return null;
			}

			// Sets the child template as the current phase; StartTutorial then sees it through
			// CurrentPhase and instantiates it in StartPhase.
			TemporalSingleton<PizzaTutorialController>.Me.currentPhaseInstance = TemporalSingleton<PizzaTutorialController>.Me.GetPhase(this.currentPhaseID);

			TemporalSingleton<PizzaTutorialController>.Me.StartTutorial(fromSave: true);
		}
	}
}
