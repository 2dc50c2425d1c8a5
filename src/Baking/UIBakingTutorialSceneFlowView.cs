/*
 * Drives the scene-flow tutorial window. Public calls store the header and message keys and start
 * animator states, and UpdateContentMessages later writes the stored values into the labels. The
 * inspector text of each hint label is treated as a localization key: Start records each key and
 * replaces the text with localized, sprite-filled text. On a controller change, the message and
 * hints are rebuilt from the stored keys so that the sprites match the new controller. Awake
 * subscribes to the input event and OnDestroy unsubscribes.
 */
using System.Collections.Generic;
using CS.GUI;
using DG.Tweening;
using UnityEngine;

namespace Baking
{
	public class UIBakingTutorialSceneFlowView : GUIGenericWindow
	{
		/// <summary>
		/// These keys are held rather than written at once; UpdateContentMessages reads them.
		/// </summary>
		private string HeaderLocalizationKeyToSet { get; set; }
		private string MessageLocalizationKeyToSet { get; set; }

		/// <summary>
		/// HideMessage sets this so that a content refresh while hiding plays no speech;
		/// UpdateMessage and ShowMessage clear it.
		/// </summary>
		private bool IgnoreUpdateMessageSound { get; set; }


		[SerializeField] private Animator viewAnimator = null;
		
		[SerializeField] private string showTutorTriggerName = default;
		[SerializeField] private string hideTutorTriggerName = default;
		[SerializeField] private string showMessageAnimationName = default;
		[SerializeField] private string hideMessageAnimationName = default;
		[SerializeField] private string changeMessageAnimationName = default;
		[SerializeField] private string tutorHiddenAnimationName = default;
		
		[SerializeField] private List<AutoLocalizedTextMeshProUGUI> hintLabelsToUpdateWithSprites = default;
		/// <summary>
		/// Matches hintLabelsToUpdateWithSprites by index and is filled in Start.
		/// </summary>
		private List<string> hintLabelsKeys = default;

		[SerializeField] private AutoLocalizedTextMeshProUGUI headerLabel = default;
		[SerializeField] private AutoLocalizedTextMeshProUGUI messageLabel = default;
		[SerializeField] private AutoLocalizedTextMeshProUGUI hintLabel = default;
		
		[SerializeField] private Audio.PlaySoundTrigger messagePopUpOpenSoundTrigger = default;
		[SerializeField] private Audio.PlaySoundTrigger messageSpeechSoundTrigger = default;

		public void UpdateMessage(string headerLocalizationKey, string messageLocalizationKey)
		{
			IgnoreUpdateMessageSound = false;
			HeaderLocalizationKeyToSet = headerLocalizationKey;
			MessageLocalizationKeyToSet = messageLocalizationKey;
			// Unlike ShowMessage, this plays no pop-up sound.
			viewAnimator.Play(changeMessageAnimationName);
		}
		
		public void ShowMessage(string headerLocalizationKey, string messageLocalizationKey)
		{
			IgnoreUpdateMessageSound = false;
			HeaderLocalizationKeyToSet = headerLocalizationKey;
			MessageLocalizationKeyToSet = messageLocalizationKey;
			messagePopUpOpenSoundTrigger.Play();
			viewAnimator.Play(showMessageAnimationName);
		}

		public void HideMessage()
		{
			IgnoreUpdateMessageSound = true;
			viewAnimator.Play(hideMessageAnimationName);
		}
		
		public void Show()
		{
			OpenWindow();
			// Both triggers are reset so that a trigger left pending while the window was closed
			// does not fire on opening.
			viewAnimator.ResetTrigger(showTutorTriggerName);
			viewAnimator.ResetTrigger(hideTutorTriggerName);
			Game.KitchenServices.KitchenInput.SetCursor(false, !Game.Input.JoystickControl);
		}

		public void Hide()
		{
			CloseWindow();
		}

		public void ShowTutor()
		{
			// The opposite trigger is cleared first so that a pending hide cannot run after this
			// show.
			viewAnimator.ResetTrigger(hideTutorTriggerName);
			viewAnimator.SetTrigger(showTutorTriggerName);
		}
		
		public void HideTutor()
		{
			viewAnimator.ResetTrigger(showTutorTriggerName);
			viewAnimator.SetTrigger(hideTutorTriggerName);
		}

		public void ShowBakingTutorSceneFlowHint()
		{
		}

		public void HideBakingTutorSceneFlowHint()
		{
		}

		/// <summary>
		/// The key list is created here so that Start can fill it.
		/// </summary>
		protected virtual void Awake()
		{
			hintLabelsKeys = new List<string>();

			Game.Input.OnControllerChanged += OnControllerChanged;
		}

		protected virtual void OnDestroy()
		{
			Game.Input.OnControllerChanged -= OnControllerChanged;
		}

		protected virtual void Start()
		{
			foreach (var hintLabelToUpdate in hintLabelsToUpdateWithSprites)
			{
				// The key is saved before the text is overwritten; if the order were reversed, the
				// key would be lost.
				hintLabelsKeys.Add(hintLabelToUpdate.text);
				hintLabelToUpdate.text = LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(hintLabelToUpdate.text));
			}
		}

		private void UpdateContentMessages()
		{
			headerLabel.text = HeaderLocalizationKeyToSet;
			messageLabel.text = LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(MessageLocalizationKeyToSet));
			if (!IgnoreUpdateMessageSound)
			{
				messageSpeechSoundTrigger.Play();
			}
		}

		private void OnControllerChanged(Rewired.ControllerType type)
		{
			messageLabel.text = LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(MessageLocalizationKeyToSet));
			// Uses the same index in both lists, relying on Start having recorded one key per
			// label in the same order.
			for (int i = 0; i < hintLabelsToUpdateWithSprites.Count; i++)
			{
				hintLabelsToUpdateWithSprites[i].text = LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(hintLabelsKeys[i]));
			}
		}
	}
}
