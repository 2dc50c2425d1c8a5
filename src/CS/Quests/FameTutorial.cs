/*
 * Runs a chain of quest nodes as a tutorial. StartTutorial shows the quests panel and begins a
 * node. Each node reports success or failure through callbacks, which start that node's follow-up
 * node or finish the tutorial. Update steps the NodeEndCheck enumerator about every 0.1 s of
 * unscaled time so the current node can check its conditions. The save stores whether the tutorial
 * started or finished and the current node id, and loading resumes from that node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CS.Quests
{
	public class FameTutorial : MonoBehaviour, ISaveable
	{
		[SerializeField]
		private List<QuestNode> questNodes;

		private QuestNode currentNode;

		private int currentNodeID;

		public string PhaseDescriptionID;

		public string QuestNodesDescriptionID;

		private float nextCheckTime;

		/// <summary>
		/// The enumerator is stepped by hand in Update rather than run as a coroutine. A float it
		/// yields is the delay before the next step.
		/// </summary>
		private IEnumerator timelyCheck;

		private bool started;

		private bool finished;

		public bool SaveInDefaultSave => true;
		public int SavePriority => 802;

		void Awake()
		{
			timelyCheck = NodeEndCheck();
			Game.SaveLoadManager.RegisterToSave(this);
		}

		private void OnDestroy()
		{
			Game.SaveLoadManager.UnregisterFromSave(this);
		}

		// Update is called once per frame
		void Update()
		{
			// Unscaled time keeps the checks running while the time scale is zero. Update runs
			// only while this object is active, which StartTutorial sets and Finish clears.
			if (Time.unscaledTime > nextCheckTime)
			{
				if (timelyCheck.MoveNext())
				{
					if (timelyCheck.Current is float)
						nextCheckTime = Time.unscaledTime + (float) timelyCheck.Current;
				}
			}
		}

		public void StartTutorial(int startNodeID = 0)
		{
			started = true;
			gameObject.SetActive(true);

			// All nodes are hidden first, so only the node begun next is active.
			foreach (QuestNode n in questNodes)
				n.gameObject.SetActive(false);

			ShowPanelForTutorial(() =>
			{
				BeginNode(startNodeID);
			});
		}

		public void ShowPanelForTutorial(Action onEnd)
		{
			// A visible panel is hidden and reset inside the panel's routine before onEnd runs. A
			// hidden panel is shown and reset at once.
			if (QuestsPanel.Visible)
			{
				Game.Coroutines.StartCoroutine(QuestsPanel.Me.HideRoutine(QuestsPanel.Me.ShowRoutine(null, null), () =>
				{
					QuestsPanel.Me.ResetPanel(PhaseDescriptionID);
					QuestsPanel.Me.StartNewQuestStep(QuestNodesDescriptionID, null);
					onEnd();
				}));
			}
			else
			{
				QuestsPanel.Me.Show();
				QuestsPanel.Me.ResetPanel(PhaseDescriptionID);
				QuestsPanel.Me.StartNewQuestStep(QuestNodesDescriptionID, null);
				onEnd();
			}
		}

		public void ResumeTutorialAfterLoad()
		{
			StartTutorial(currentNodeID);
		}

		private void BeginNode(int ID)
		{
			// An unknown ID gives null, and the other overload then does nothing, so no node runs.
			BeginNode(questNodes.FirstOrDefault(x => x.ID == ID));
		}

		private void BeginNode(QuestNode node)
		{
			if (node != null)
			{
				// The save records currentNodeID, and ResumeTutorialAfterLoad restarts from it.
				currentNodeID = node.ID;
				currentNode = node;

				Debug.Log("Quest node started: " + node.ID);

				node.gameObject.SetActive(true);
				node.OnFail = FailQuest;
				node.OnSuccess = SuccessQuest;
				node.Begin();
			}
		}

		private void FailQuest(QuestNode node)
		{
			Debug.Log("Quest node failed: " + node.ID);

			node.gameObject.SetActive(false);
			// A node with no follow-up for its outcome ends the whole tutorial.
			if (node.QuestOnFail != null)
				BeginNode(node.QuestOnFail);
			else
				Finish();
		}

		private void SuccessQuest(QuestNode node)
		{
			Debug.Log("Quest node succeded: " + node.ID);
			node.gameObject.SetActive(false);
			if (node.QuestOnSuccess != null)
				BeginNode(node.QuestOnSuccess);
			else
				Finish();
		}

		private void Finish()
		{
			gameObject.SetActive(false);
			finished = true;
			QuestsPanel.Me.Hide();
		}

		private IEnumerator NodeEndCheck()
		{
			while (true)
			{
				if (currentNode != null)
					currentNode.CheckNodeConditions();
				// Update reads this 0.1 as the delay in seconds before the next check.
				yield return 0.1f;
			}
		}

		public ISavePack SaveYourself()
		{
			// The pack starts empty, and its BeforeSave fills it.
			return new FameTutorialSave();
		}

		public class FameTutorialSave : ISavePack
		{
			public bool TutorialStarted;
			public bool TutorialFinished;
			public int LastTaskID;

			public void AfterLoad()
			{
				// State is read from and written to the instance held by FirstPlayTutorial.Me, not
				// this object. When there is no such instance, nothing is restored.
				if (FirstPlayTutorial.Me == null)
					return;
				FirstPlayTutorial.Me.fameTutorial.started = TutorialStarted;
				FirstPlayTutorial.Me.fameTutorial.finished = TutorialFinished;
				FirstPlayTutorial.Me.fameTutorial.currentNodeID = LastTaskID;
				// Only a tutorial that has started and not finished is resumed, from the saved
				// node.
				if (TutorialStarted && TutorialFinished == false)
				{
					FirstPlayTutorial.Me.fameTutorial.ResumeTutorialAfterLoad();
				}
			}

			public void BeforeSave()
			{
				TutorialStarted = FirstPlayTutorial.Me.fameTutorial.started;
				TutorialFinished = FirstPlayTutorial.Me.fameTutorial.finished;
				LastTaskID = FirstPlayTutorial.Me.fameTutorial.currentNodeID;
			}

			public bool BinaryData(out int id, out byte[] data)
			{
				// No binary data is stored for this pack.
				id = int.MinValue;
				data = null;
				return false;
			}

			public void DeserializeBinary(Dictionary<int, byte[]> data)
			{
			}
		}
	}
}
