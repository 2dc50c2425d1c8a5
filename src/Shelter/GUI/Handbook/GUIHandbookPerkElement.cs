/*
 * Shows one perk's card in the handbook and turns clicks or controller confirms into activate or
 * deactivate requests for a listening view. SetData binds a perk and subscribes to its lock
 * events. RefreshView derives two flags, bought (from the skill system) and active (the perk's
 * IsUnlock), and every visual follows from them. While the element is enabled, language,
 * controller and purchase notifications also trigger a refresh.
 */
using System;
using CS.GUI;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LanleTix;

namespace Shelter.GUI.Handbook
{
	public class GUIHandbookPerkElement : MonoBehaviour, ISelectHandler, IDeselectHandler
	{
		public event Action<GUIHandbookPerkElement> ActivateClicked;

		public event Action<GUIHandbookPerkElement> DeactivateClicked;

		public BasicPerk AssignedPerk { get; private set; }

		public bool IsSelected { get; private set; }

		[SerializeField]
		private Image perkIconImage;
		
		[SerializeField]
		private float perkLockedElementsAlpha = 0.5f;
		
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI perkName;
		
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI perkDescription;
		
		[SerializeField]
		private GameObject normalHeader;
		
		[SerializeField]
		private GameObject activeHeader;
		
		[SerializeField]
		private GameObject normalBackground;
		
		[SerializeField]
		private GameObject activeBackground;
		
		[SerializeField]
		private Button activateButton;
		
		[SerializeField]
		private Button deactivateButton;
		
		[SerializeField]
		private GameObject selectedPresentation;

		[SerializeField]
		private Color perkLockedNameColor;

		[SerializeField]
		private Color perkUnlockedNameColor;

		public void OnSelect(BaseEventData eventData)
		{
			SetSelected(true);
		}

		public void OnDeselect(BaseEventData eventData)
		{
			SetSelected(false);
		}

		/// <summary>
		/// The selection frame appears only under joystick control, but IsSelected is kept either
		/// way so HandleUpdate can act on the confirm button.
		/// </summary>
		public void SetSelected(bool selected)
		{
			IsSelected = selected;
			selectedPresentation.SetActiveWithNullCheck(selected && Game.Input.JoystickControl);
		}

		/// <summary>
		/// ClearData runs first so the previous perk's unlock and lock events stop reaching this
		/// element before the new perk is subscribed. A null perk leaves the view as it was,
		/// because RefreshView returns early.
		/// </summary>
		public void SetData(BasicPerk basicPerk)
		{
			ClearData();
			AssignedPerk = basicPerk;

			if (AssignedPerk != null)
			{
				AssignedPerk.OnPerkUnlock += HandleOnPerkUnlock;
				AssignedPerk.OnPerkLocked += HandleOnPerkLocked;
			}
			RefreshView();
		}

		/// <summary>
		/// Only unsubscribes; AssignedPerk keeps its value, so RefreshView and HandleUpdate can
		/// still read it.
		/// </summary>
		public void ClearData()
		{
			if (AssignedPerk != null)
			{
				AssignedPerk.OnPerkUnlock -= HandleOnPerkUnlock;
				AssignedPerk.OnPerkLocked -= HandleOnPerkLocked;
			}
		}

		public void RefreshView()
		{
			if (AssignedPerk == null) return;
			var isPerkBought = TemporalSingleton<SkillSystem>.Me.IsPerkBought(AssignedPerk.ID);
			var isPerkActive = AssignedPerk.IsUnlock;
			
			RefreshLabels(isPerkBought);
			RefreshIcon(isPerkBought, isPerkActive);
			RefreshButtons(isPerkBought, isPerkActive);
			RefreshOtherImages(isPerkActive);
		}

		/// <summary>
		/// Controller path for the buttons: on a confirm press while selected, a bought perk raises
		/// deactivate if it is active and activate otherwise, and an unbought perk raises nothing.
		/// AssignedPerk must be set.
		/// </summary>
		public void HandleUpdate()
		{
			if (IsSelected && Game.Input.JoystickControl && Game.Input.ShelterHandbookAccept.GetButtonDown())
			{
				var isPerkBought = TemporalSingleton<SkillSystem>.Me.IsPerkBought(AssignedPerk.ID);
				if (isPerkBought)
				{
					if (AssignedPerk.IsUnlock)
					{
						DeactivateClicked?.Invoke(this);
					}
					else
					{
						ActivateClicked?.Invoke(this);
					}
				}
			}
		}

		/// <summary>
		/// Unbought perks get the locked alpha and name colour; bought perks are fully opaque with
		/// the unlocked colour, whether active or not.
		/// </summary>
		private void RefreshLabels(bool isPerkBought)
		{
			perkName.text = Localization.Get(AssignedPerk.LocalizationKey);
			perkName.alpha = isPerkBought ? 1f : perkLockedElementsAlpha;
			perkName.color = isPerkBought ? perkUnlockedNameColor : perkLockedNameColor;
			
			perkDescription.text = AssignedPerk.GetDescription();
			perkDescription.alpha = isPerkBought ? 1f : perkLockedElementsAlpha;
		}

		/// <summary>
		/// There are three icon states: the locked sprite at reduced alpha when the perk is not
		/// bought, otherwise the active or inactive sprite at full alpha.
		/// </summary>
		private void RefreshIcon(bool isPerkBought, bool isPerkActive)
		{
			if (isPerkBought)
			{
				perkIconImage.sprite = isPerkActive
					? ShelterSkillSystem.Me.GetPerkActiveSprite(AssignedPerk)
					: ShelterSkillSystem.Me.GetPerkInactiveSprite(AssignedPerk);
				perkIconImage.color = perkIconImage.color.With(a: 1f);
			}
			else
			{
				perkIconImage.sprite = ShelterSkillSystem.Me.GetPerkLockedSprite(AssignedPerk);
				perkIconImage.color = perkIconImage.color.With(a: perkLockedElementsAlpha);
			}
		}

		/// <summary>
		/// Activate shows only for a bought, inactive perk and deactivate only for a bought, active
		/// one, so an unbought perk shows neither.
		/// </summary>
		private void RefreshButtons(bool isPerkBought, bool isPerkActive)
		{
			if (activateButton != null)
			{
				activateButton.gameObject.SetActiveWithNullCheck(isPerkBought && !isPerkActive);
			}

			if (deactivateButton != null)
			{
				deactivateButton.gameObject.SetActiveWithNullCheck(isPerkBought && isPerkActive);
			}
		}

		private void RefreshOtherImages(bool isPerkActive)
		{
			activeBackground.SetActiveWithNullCheck(isPerkActive);
			normalBackground.SetActiveWithNullCheck(!isPerkActive);

			activeHeader.SetActiveWithNullCheck(isPerkActive);
			normalHeader.SetActiveWithNullCheck(!isPerkActive);
		}

		/// <summary>
		/// Every subscription here is undone in OnDisable. The skill system and input are checked
		/// for null first, but both buttons must be assigned.
		/// </summary>
		protected virtual void OnEnable()
		{
			Localization.OnLanguageChange += OnLanguageChange;

			if (!TemporalSingleton<SkillSystem>.Me.IsNull())
			{
				TemporalSingleton<SkillSystem>.Me.PerkBought += HandleOnPerkBought;
			}

			if (!Game.Input.IsNull())
			{
				Game.Input.OnControllerChanged += HandleOnControllerChanged;
			}

			activateButton.onClick.AddListener(ActivateButtonHandleOnClicked);
			deactivateButton.onClick.AddListener(DeactivateButtonHandleOnClicked);
			
			RefreshView();
		}

		protected virtual void OnDisable()
		{
			Localization.OnLanguageChange -= OnLanguageChange;

			if (!TemporalSingleton<SkillSystem>.Me.IsNull())
			{
				TemporalSingleton<SkillSystem>.Me.PerkBought -= HandleOnPerkBought;
			}

			if (!Game.Input.IsNull())
			{
				Game.Input.OnControllerChanged -= HandleOnControllerChanged;
			}
			
			activateButton.onClick.RemoveListener(ActivateButtonHandleOnClicked);
			deactivateButton.onClick.RemoveListener(DeactivateButtonHandleOnClicked);
		}
		
		private void OnLanguageChange(string language)
		{
			RefreshView();
		}

		/// <summary>
		/// Purchases of other perks are ignored.
		/// </summary>
		private void HandleOnPerkBought(int perkId)
		{
			if (AssignedPerk != null && perkId == AssignedPerk.ID) 
			{
				RefreshView();
			}
		}

		private void HandleOnControllerChanged(ControllerType controllerType)
		{
			RefreshView();
		}

		private void DeactivateButtonHandleOnClicked()
		{
			DeactivateClicked?.Invoke(this);
		}

		private void ActivateButtonHandleOnClicked()
		{
			ActivateClicked?.Invoke(this);
		}
		
		private void HandleOnPerkUnlock()
		{
			RefreshView();
		}

		private void HandleOnPerkLocked()
		{
			RefreshView();
		}
	}
}
