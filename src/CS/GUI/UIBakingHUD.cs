/*
 * Baking HUD that fades out while photo mode is open or the day is ending. It fades back in when
 * photo mode closes or the day has ended. It subscribes to the baking service and day-flow events
 * in Start, unsubscribes in OnDestroy, and exposes the instance through the static Me.
 */
using System;
using Baking;
using UnityEngine;
using Shelter.GUI;
using Object = UnityEngine.Object;

namespace CS.GUI
{
	public class UIBakingHUD : MonoBehaviour
	{
		[SerializeField] private GUIFader fader = null;
		public static UIBakingHUD Me { get; private set; }


		protected virtual void Awake()
		{
			// Each instance that wakes overwrites Me, so it holds the most recent one.
			Me = GetComponent<UIBakingHUD>();
		}

		protected virtual void Start()
		{
			if (Game.Services.TryGetService(out Baking.BakingService bakingService))
			{
				bakingService.OthersEvents.PhotomodeOpened += HandleOnPhotomodeOpened;
				bakingService.OthersEvents.PhotomodeClosed += HandleOnPhotomodeClosed;
			}

			if (Game.CurrentBakingGameService.DayFlow != null)
			{
				Game.CurrentBakingGameService.DayFlow.StartDayEndingProcess += HandleOnStartDayEndingProcess;
				Game.CurrentBakingGameService.DayFlow.DayEnded += HandleOnDayEnded;
			}
		}

		private void HandleOnDayEnded()
		{
			Show();
		}

		private void HandleOnStartDayEndingProcess()
		{
			Hide();
		}
		
		private void HandleOnPhotomodeOpened()
		{
			Hide();
		}

		private void HandleOnPhotomodeClosed()
		{
			Show();
		}

		public void Show()
		{
			fader?.FadeIn();
		}
		
		public void Hide()
		{
			fader?.FadeOut();
		}

		/// <summary>
		/// Toggles the GameObject directly, without the fader.
		/// </summary>
		public void ChangeActive()
		{
			gameObject.SetActive(!gameObject.activeSelf);
		}

		protected virtual void OnDestroy()
		{
			// Only the instance stored in Me clears it, so destroying an older HUD leaves a newer
			// one registered.
			if (this == Me)
			{
				Me = null;
			}
			
			if (Game.Services.TryGetService(out Baking.BakingService bakingService))
			{
				bakingService.OthersEvents.PhotomodeOpened -= HandleOnPhotomodeOpened;
				bakingService.OthersEvents.PhotomodeClosed -= HandleOnPhotomodeClosed;
			}
			
			if (Game.CurrentBakingGameService?.DayFlow != null)
			{
				Game.CurrentBakingGameService.DayFlow.StartDayEndingProcess -= HandleOnStartDayEndingProcess;
				Game.CurrentBakingGameService.DayFlow.DayEnded -= HandleOnDayEnded;
			}
		}
	}
}
