/*
 * Displays one perk in the phone perk list and routes input to the callbacks given by SetData. A
 * button click on a bought perk calls the select callback; otherwise it calls the buy callback.
 * With a joystick, pressing accept while the element is focused buys the perk, but only if it is
 * not bought yet and can be bought. Focus comes from selection events under joystick control and
 * from pointer events otherwise, and it decides the hover colors. OnEnable subscribes to language
 * changes and the button and then redraws; OnDisable unsubscribes and clears the assigned perk.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Sushi.GUI.Phone
{
	public class SushiPerkListElement : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public BasicPerk AssignedPerk { get; private set; }

		[SerializeField] private ViewStyle styles;

		[SerializeField] private Image perkIcon;
		[SerializeField] private Image perkBackground;
		[SerializeField] private AutoLocalizedTextMeshProUGUI perkName;
		[SerializeField] private AutoLocalizedTextMeshProUGUI perkDescription;
		[SerializeField] private GameObject separatorObject;
		[SerializeField] private Button selectButton;

		[SerializeField] private GameObject buyPerkParent;
		[SerializeField] private TMPro.TextMeshProUGUI buyPerkPointsLabel;

		private Action<SushiPerkListElement> SelectCallback { get; set; }
		private Action<SushiPerkListElement> BuyCallback { get; set; }

		/// <summary>
		/// True while the element is hovered by the pointer or selected by the joystick. Each input
		/// mode ignores the other mode's events, so only one source sets this flag.
		/// </summary>
		private bool isFocused;

		private void Update()
		{
			TryUnlockPerk();
		}

		/// <summary>
		/// Runs every frame; the early exits make the buy callback fire only on the frame accept is
		/// pressed.
		/// </summary>
		private void TryUnlockPerk()
		{
			if (!Game.Input.JoystickControl)
			{
				return;
			}

			if (!isFocused)
			{
				return;
			}

			if (SushiSkillSystem.Me.IsPerkBought(AssignedPerk.ID))
			{
				return;
			}

			if (!SushiSkillSystem.Me.CanBuyPerk(AssignedPerk))
			{
				return;
			}

			if (Game.Input.UIAccept.GetButtonDown())
			{
				BuyCallback(this);
			}
		}

		protected virtual void OnEnable()
		{
			Localization.OnLanguageChange += OnLanguageChange;
			selectButton.onClick.AddListener(HandleButtonOnClicked);

			RefreshView();
		}

		protected virtual void OnDisable()
		{
			Localization.OnLanguageChange -= OnLanguageChange;
			selectButton.onClick.RemoveListener(HandleButtonOnClicked);

			// With the perk cleared, RefreshView does nothing until SetData runs again.
			AssignedPerk = null;
		}

		private void OnLanguageChange(string language)
		{
			RefreshView();
		}

		private void HandleButtonOnClicked()
		{
			// Bought perks are selected and unbought ones go to the buy callback; a null callback
			// is skipped.
			if (SkillSystem.Me.IsPerkBought(AssignedPerk.ID))
			{
				SelectCallback?.Invoke(this);
				return;
			}

			BuyCallback?.Invoke(this);
		}

		public void SetData(BasicPerk basicPerk, Action<SushiPerkListElement> selectCallback, Action<SushiPerkListElement> buyCallback)
		{
			AssignedPerk = basicPerk;
			SelectCallback = selectCallback;
			BuyCallback = buyCallback;
		}

		public void RefreshView()
		{
			if (AssignedPerk == null)
			{
				return;
			}

			perkIcon.sprite = AssignedPerk.Icon;
			perkName.text = Localization.Get(AssignedPerk.LocalizationKey);
			perkDescription.text = AssignedPerk.GetDescription();
			buyPerkParent.SetActive(!SushiSkillSystem.Me.IsPerkBought(AssignedPerk.ID));
			buyPerkPointsLabel.text = SushiSkillSystem.Me.GetRequiredPerkPointsForPerk(AssignedPerk).ToString();

			RefreshButtonState();

			if (transform.parent != null)
			{
				// The separator shows on every element except the last child; with 3 children,
				// only sibling index 2 hides it.
				separatorObject.SetActive(transform.GetSiblingIndex() != transform.parent.childCount - 1);
			}
		}

		/// <summary>
		/// Unbought perks only recolor the icon and name and keep their background sprite. Bought
		/// perks pick the enabled or disabled background by IsUnlock and use the hovered color
		/// while focused.
		/// </summary>
		private void RefreshButtonState()
		{
			if (!SushiSkillSystem.Me.IsPerkBought(AssignedPerk.ID))
			{
				perkIcon.color = styles.LockedColor;
				perkName.color = styles.LockedColor;
				return;
			}

			if (AssignedPerk.IsUnlock)
			{
				perkBackground.sprite = styles.EnabledBackground;
				perkIcon.color = isFocused ? styles.HoveredColor : Color.white;
				perkName.color = isFocused ? styles.HoveredColor : styles.UnlockedEnabledColor;
				return;
			}

			perkBackground.sprite = styles.DisabledBackground;
			perkIcon.color = isFocused ? styles.HoveredColor : Color.white;
			perkName.color = isFocused ? styles.HoveredColor : Color.white;
		}

		public void OnSelect(BaseEventData eventData)
		{
			if (!Game.Input.JoystickControl)
			{
				return;
			}

			isFocused = true;
			// Sets the hover colors directly; losing focus calls RefreshButtonState to restore the
			// state colors.
			perkIcon.color = styles.HoveredColor;
			perkName.color = styles.HoveredColor;
		}

		public void OnDeselect(BaseEventData eventData)
		{
			if (!Game.Input.JoystickControl)
			{
				return;
			}

			isFocused = false;
			RefreshButtonState();
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (Game.Input.JoystickControl)
			{
				return;
			}

			isFocused = true;
			perkIcon.color = styles.HoveredColor;
			perkName.color = styles.HoveredColor;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (Game.Input.JoystickControl)
			{
				return;
			}

			isFocused = false;
			RefreshButtonState();
		}

		[Serializable]
		private class ViewStyle
		{
			[SerializeField] private Color lockedColor;
			[SerializeField] private Color hoveredColor;
			[SerializeField] private Color unlockedEnabledColor;
			[SerializeField] private Sprite disabledBackground;
			[SerializeField] private Sprite enabledBackground;

			public Color LockedColor => lockedColor;
			public Color HoveredColor => hoveredColor;
			public Color UnlockedEnabledColor => unlockedEnabledColor;
			public Sprite DisabledBackground => disabledBackground;
			public Sprite EnabledBackground => enabledBackground;
		}
	}
}
