/*
 * Window that shows progress for the two cutting minigames. The Show overload for SushiCutMinigame
 * subscribes to cut, input-lock and knife-switch events, drives the timed input tutorial and turns
 * the fish cutting objects on. The Show overload for SushiFastCutMinigame turns those objects off,
 * forces the sashimi icon and listens only for finished cuts. Each of these events refreshes the
 * CuttingSummary. Hide detaches from whichever minigames are attached and closes the window.
 */
using System.Collections.Generic;
using CS.GUI;
using JetBrains.Annotations;
using Sushi.Configuration;
using UnityEngine;
using UnityEngine.UI;

namespace Sushi.GUI
{
	public class GUISushiCutting : GUIGenericWindow
	{
		#region Fields

		[SerializeField, UsedImplicitly] private CuttingSummary summary;
		[SerializeField, UsedImplicitly] private GUITimedInputTutorial timedInputTutorial;
		[SerializeField, UsedImplicitly] private List<GameObject> fishCuttingObjects;

		[Header("Cut type icon")]
		[SerializeField] private Image cutTypeIcon;
		[SerializeField] private Sprite makiCutIcon;
		[SerializeField] private Sprite sashimiCutIcon;

		private SushiCutMinigame minigame;
		private SushiFastCutMinigame fastCutMinigame;

		#endregion

		#region Methods

		public void Show(SushiCutMinigame minigame, bool isCuttingMaki, string actionName)
		{
			// Detaches a previously shown cut minigame first, so its events no longer refresh this
			// window.
			if (this.minigame != null)
			{
				this.minigame.CutPerformed -= MinigameOnCutPerformed;
				this.minigame.CutInputLockedChanged -= MinigameOnCutInputLockedChanged;
				this.minigame.SwitchKnifePositionStarted -= MinigameOnSwitchKnifePositionStarted;
			}

			this.minigame = minigame;

			minigame.CutPerformed += MinigameOnCutPerformed;
			minigame.CutInputLockedChanged += MinigameOnCutInputLockedChanged;
			minigame.SwitchKnifePositionStarted += MinigameOnSwitchKnifePositionStarted;

			timedInputTutorial.SetKeyboardAction(actionName);
			// Calls the handler directly so that the ring matches the current lock state before
			// any change event arrives.
			MinigameOnCutInputLockedChanged(minigame.CutInputLocked);
			
			RefreshSummary(minigame);
			SetCutTypeIcon(isCuttingMaki);

			timedInputTutorial.SetEndAnimation(true);

			SetFishCuttingObjectsEnabled(true);

			// Opens the window only if it is closed, so a repeated Show just rebinds the data.
			if (!IsActive)
			{
				OpenWindow();
			}
		}

		public void Show(SushiFastCutMinigame fastCutMinigame)
		{
			// A regular cut minigame that is still attached stays subscribed here; only Hide
			// detaches both kinds.
			if (this.fastCutMinigame != null)
			{
				this.fastCutMinigame.CutFinished -= FastCutMinigameOnCutFinished;
			}

			// Force using sashimi since it has to be same for all products
			SetCutType(false);

			SetFishCuttingObjectsEnabled(false);

			RefreshSummary(fastCutMinigame);

			fastCutMinigame.CutFinished += FastCutMinigameOnCutFinished;

			this.fastCutMinigame = fastCutMinigame;

			if (!IsActive)
			{
				OpenWindow();
			}
		}

		public void Hide()
		{
			if (minigame != null)
			{
				minigame.CutPerformed -= MinigameOnCutPerformed;
				minigame.CutInputLockedChanged -= MinigameOnCutInputLockedChanged;
				minigame.SwitchKnifePositionStarted -= MinigameOnSwitchKnifePositionStarted;

				minigame = null;
			}

			if (fastCutMinigame != null)
			{
				fastCutMinigame.CutFinished -= FastCutMinigameOnCutFinished;

				fastCutMinigame = null;
			}

			CloseWindow();
		}


		private void MinigameOnSwitchKnifePositionStarted(float time)
		{
			// Passes the event's time and CanIgnoreCutTiming on to the tutorial animation.
			timedInputTutorial.StartAnimation(time, minigame.CanIgnoreCutTiming);
		}


		private void MinigameOnCutInputLockedChanged(bool value)
		{
			// The ring is visible only while cut input is unlocked.
			timedInputTutorial.SetRingVisible(!value);
		}

		private void FastCutMinigameOnCutFinished()
		{
			RefreshSummary(fastCutMinigame);
		}

		private void MinigameOnCutPerformed()
		{
			RefreshSummary(minigame);
		}

		private void RefreshSummary(SushiFastCutMinigame fastCutMinigame)
		{
			// Fast cutting passes no per-cut success values, so only the counter label changes;
			// the successful and failed labels keep whatever they showed before.
			summary.Refresh(fastCutMinigame.PerformedCutCount, fastCutMinigame.RequiredCutCount);
		}

		private void RefreshSummary(SushiCutMinigame cutMinigame)
		{
			// CurrentCutIndex serves as the executed cut count, so only that many leading entries
			// of CutCorrectStatus are tallied.
			summary.Refresh(cutMinigame.CutCorrectStatus, cutMinigame.CurrentCutIndex, cutMinigame.TotalCutCount);
		}


		/// <summary>
		/// Public entry point that changes only the icon sprite.
		/// </summary>
		public void SetCutType(bool isCuttingMaki)
		{
			SetCutTypeIcon(isCuttingMaki);
		}

		private void SetCutTypeIcon(bool isCuttingMaki)
		{
			cutTypeIcon.sprite = isCuttingMaki ? makiCutIcon : sashimiCutIcon;
		}

		private void SetFishCuttingObjectsEnabled(bool value)
		{
			foreach (var fishCuttingObject in fishCuttingObjects)
			{
				fishCuttingObject.SetActive(value);
			}
		}

		#endregion
	}
}
