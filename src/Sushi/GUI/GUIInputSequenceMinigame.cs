/*
 * Displays an input-sequence minigame as timed on-screen prompts. OnMinigameStart subscribes to
 * the minigame's success and fail events and opens the window. Each frame, Update takes the next
 * group of sequence elements from a pool once every shown prompt is processed and the next element
 * is close enough in time, and it starts each prompt's animation shortly before that prompt's
 * activation time. Success and fail events go to the matching shown prompt. OnMinigameEnd
 * schedules CloseWindow after a realtime delay, and CloseWindow unsubscribes and returns the
 * prompts to the pool.
 */
using System;
using System.Collections.Generic;
using CS.GUI;
using JetBrains.Annotations;
using Sushi.Minigames;
using UnityEngine;
using LanleTix.WILinq;

namespace Sushi.GUI
{
	using LanleTix;

	public class GUIInputSequenceMinigame : GUIGenericWindow
	{
		[SerializeField, UsedImplicitly, Tooltip("If minigame inputs are less than this time apart they will be displayed together as a group.")]
		private float displayTogetherTimeWindow = 1.0f;

		/// <summary>
		/// How far ahead of the next element's activation time, in the minigame's CurrentTime
		/// units, the next group may replace the shown one.
		/// </summary>
		[SerializeField, UsedImplicitly]
		private float displayAdvanceTime = 1.0f;

		/// <summary>
		/// Lead time before an element's activation time at which its prompt animation starts; the
		/// same value is passed as the animation duration.
		/// </summary>
		[SerializeField, UsedImplicitly]
		private float animationTime = 0.5f;

		/// <summary>
		/// Realtime seconds between OnMinigameEnd and the window closing.
		/// </summary>
		[SerializeField, UsedImplicitly]
		private float closeWindowDelay = 0.5f;

		[SerializeField, UsedImplicitly] private GUIInputSequenceMinigameElement elementTemplate;
		[SerializeField, UsedImplicitly] private RectTransform elementsParent;

		private Coroutine closeCoroutine;
		private InputSequenceMinigame minigame;

		/// <summary>
		/// Index of the next sequence element not yet displayed; it is reset to 0 on each start.
		/// </summary>
		private int sequenceIdx;
		private SingleObjectPool<GUIInputSequenceMinigameElement> guiPool;
		private readonly List<GUIInputSequenceMinigameElement> activeElements = new List<GUIInputSequenceMinigameElement>();

		#region General

		public void OnMinigameStart(InputSequenceMinigame minigame)
		{
			// Cancels a delayed close still pending from an earlier OnMinigameEnd, so that it
			// cannot close the window that is opening now.
			ClearCloseCoroutine();

			if (guiPool == null)
			{
				// The pool is built only on the first start and is reused by later starts.
				guiPool = new SingleObjectPool<GUIInputSequenceMinigameElement>(0, elementTemplate, elementsParent);
			}

			// Detaches a minigame that is still attached when a new one starts without a close in
			// between, so its events stop reaching this window.
			if (this.minigame != null)
			{
				this.minigame.SequenceElementSuccess -= MinigameOnSequenceElementSuccess;
				this.minigame.SequenceElementFail -= MinigameOnSequenceElementFail;
			}

			ClearActiveElements();

			// A null argument throws only after the old minigame has been detached and the shown
			// prompts cleared.
			this.minigame = minigame ?? throw new ArgumentNullException(nameof(minigame));

			minigame.SequenceElementSuccess += MinigameOnSequenceElementSuccess;
			minigame.SequenceElementFail += MinigameOnSequenceElementFail;

			sequenceIdx = 0;

			OpenWindow();
		}

		public void OnMinigameEnd()
		{
			// The handle is kept so that a new start can cancel this close.
			closeCoroutine = Game.Coroutines.StartWaitForSecondsRealtime(CloseWindow, closeWindowDelay);
		}

		public override void CloseWindow()
		{
			base.CloseWindow();

			if (minigame != null)
			{
				minigame.SequenceElementSuccess -= MinigameOnSequenceElementSuccess;
				minigame.SequenceElementFail -= MinigameOnSequenceElementFail;

				minigame = null;
			}

			ClearActiveElements();

			closeCoroutine = null;
		}

		private void ClearCloseCoroutine()
		{
			if (closeCoroutine != null)
			{
				Game.Coroutines.StopCoroutine(closeCoroutine);
				closeCoroutine = null;
			}
		}

		#endregion


		#region Update

		private void Update()
		{
			if (minigame != null)
			{
				DetermineActiveElements();
				UpdateActiveElements();
			}
		}

		private void DetermineActiveElements()
		{
			// A new group is shown only when elements remain, the minigame reports every shown
			// prompt's element as processed, and the timing check passes.
			if (!HaveAllElementsBeenDisplayed() && AreAllActiveElementsProcessed() && ShouldNextElementsBeDisplayed())
			{
				ClearActiveElements();
				ActivateNextGroup();
			}
		}

		private bool HaveAllElementsBeenDisplayed()
		{
			return sequenceIdx >= minigame.Sequence.Count;
		}

		private bool AreAllActiveElementsProcessed()
		{
			return activeElements.ToStructEnumerator().All(
				static (element, capturedMinigame) => capturedMinigame.IsProcessed(element.TargetData),
				minigame);
		}

		private bool ShouldNextElementsBeDisplayed()
		{
			// For example, with displayAdvanceTime 1, CurrentTime 4.2 and next activation time
			// 5.0, the sum 5.2 is greater than 5.0, so the next group shows. With an empty active
			// list it shows at once. Indexing here is safe because the caller checks first that
			// elements remain.
			return activeElements.Count == 0 || minigame.CurrentTime + displayAdvanceTime > minigame.Sequence[sequenceIdx].ActivationTime;
		}


		private void ClearActiveElements()
		{
			// Each prompt is deinitialised before it goes back to the pool, because Init throws on
			// a prompt that still holds data.
			foreach (var activeElement in activeElements)
			{
				activeElement.Deinit();

				guiPool.Put(activeElement);
			}

			activeElements.Clear();
		}

		private void ActivateNextGroup()
		{
			float endTime;

			var sequence = minigame.Sequence;

			// Takes at least one element, then keeps adding elements while each next one starts
			// before the last added element's activation time plus displayTogetherTimeWindow. With
			// a window of 1.0 and times 2.0, 2.6, 3.4, 5.0: 2.6 joins (3.0 > 2.6), 3.4 joins (3.6
			// > 3.4), and 5.0 waits for the next group (4.4 < 5.0).
			do
			{
				var element = sequence[sequenceIdx++]; 
				ActivateGuiElement(element);

				endTime = element.ActivationTime + displayTogetherTimeWindow;
			} while (sequenceIdx < sequence.Count && endTime > sequence[sequenceIdx].ActivationTime);
		}

		private void ActivateGuiElement(InputSequenceElement elementData)
		{
			var guiElement = guiPool.Take();
			guiElement.Init(elementData);

			activeElements.Add(guiElement);
		}

		private void UpdateActiveElements()
		{
			foreach (var activeElement in activeElements)
			{
				// The IsAnimatingOrComplete check keeps an animation from starting twice and also
				// skips prompts already marked as success or fail.
				if (!activeElement.IsAnimatingOrComplete && minigame.CurrentTime + animationTime > activeElement.TargetData.ActivationTime)
				{
					activeElement.StartAnimation(animationTime);
				}
			}
		}

		#endregion

		#region Minigame Event Handlers
		private void MinigameOnSequenceElementSuccess(InputSequenceElement sequenceElement)
		{
			// An event for an element that has no shown prompt finds nothing and is ignored.
			var gui = FindGUI(sequenceElement);
			if (gui != null)
			{
				gui.SetSuccess();
			}
		}

		private void MinigameOnSequenceElementFail(InputSequenceElement sequenceElement)
		{
			var gui = FindGUI(sequenceElement);
			if (gui != null)
			{
				gui.SetFail();
			}
		}
		#endregion

		private GUIInputSequenceMinigameElement FindGUI(InputSequenceElement element)
		{
			// Compares each shown prompt's TargetData to the element with ==, and returns null
			// when none match.
			return activeElements.ToStructEnumerator().FirstOrDefault(static (x, y) => x.TargetData == y, element);
		}
	}
}
