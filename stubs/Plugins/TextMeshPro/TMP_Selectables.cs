// Stand-in for TextMeshPro (TMPro): the input field and dropdown keep their text, options and value and fire their events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>A text field; text set from code is kept to the character limit, typing is not simulated.</summary>
	public class TMP_InputField : Selectable, ISubmitHandler
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class SelectionEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		protected TMP_Text m_TextComponent;

		[SerializeField]
		protected Graphic m_Placeholder;

		[SerializeField]
		protected string m_Text = string.Empty;

		private int characterLimitValue;
		private bool focused;

		public TMP_Text textComponent
		{
			get { return m_TextComponent; }
			set
			{
				m_TextComponent = value;
				UpdateLabel();
			}
		}

		public Graphic placeholder
		{
			get { return m_Placeholder; }
			set
			{
				m_Placeholder = value;
				UpdateLabel();
			}
		}

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		public SubmitEvent onSubmit { get; set; } = new SubmitEvent();

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public SelectionEvent onSelect { get; set; } = new SelectionEvent();

		public SelectionEvent onDeselect { get; set; } = new SelectionEvent();

		public bool readOnly { get; set; }

		public int characterLimit
		{
			get { return characterLimitValue; }
			set
			{
				characterLimitValue = Math.Max(0, value);
				SetText(m_Text, true);
			}
		}

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		public bool isFocused
		{
			get { return focused; }
		}

		public void SetTextWithoutNotify(string input)
		{
			SetText(input, false);
		}

		private void SetText(string value, bool sendCallback)
		{
			string input = value ?? string.Empty;
			if (characterLimitValue > 0 && input.Length > characterLimitValue)
			{
				input = input.Substring(0, characterLimitValue);
			}
			if (m_Text == input)
			{
				return;
			}
			m_Text = input;
			UpdateLabel();
			if (sendCallback)
			{
				onValueChanged.Invoke(m_Text);
			}
		}

		private void UpdateLabel()
		{
			if (m_TextComponent != null)
			{
				m_TextComponent.text = m_Text;
			}
			if (m_Placeholder != null)
			{
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
			}
		}

		public void ActivateInputField()
		{
			// Focus is set at once here, whereas TextMeshPro activates the field on its next
			// update, so there isFocused turns true a frame later.
			if (!focused && IsActive() && IsInteractable())
			{
				focused = true;
				onSelect.Invoke(m_Text);
			}
		}

		public void DeactivateInputField(bool clearSelection = false)
		{
			// clearSelection is ignored here; only the focus flag and onEndEdit are affected.
			if (focused)
			{
				focused = false;
				onEndEdit.Invoke(m_Text);
			}
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			onDeselect.Invoke(m_Text);
			base.OnDeselect(eventData);
		}

		/// <summary>Enter pressed: the text is submitted and editing ends.</summary>
		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			onSubmit.Invoke(m_Text);
			DeactivateInputField();
		}

		protected override void OnDisable()
		{
			DeactivateInputField();
			base.OnDisable();
		}
	}

	/// <summary>A dropdown: keeps its options and chosen value and shows the choice in the caption.</summary>
	public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
	{
		[Serializable]
		public class OptionData
		{
			public OptionData()
			{
			}

			public OptionData(string text)
			{
				this.text = text;
			}

			public OptionData(Sprite image)
			{
				this.image = image;
			}

			public OptionData(string text, Sprite image)
			{
				this.text = text;
				this.image = image;
			}

			public string text { get; set; }

			public Sprite image { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField]
		private TMP_Text m_CaptionText;

		[SerializeField]
		private Image m_CaptionImage;

		[SerializeField]
		private int m_Value;

		[SerializeField]
		private List<OptionData> m_Options = new List<OptionData>();

		private bool expanded;

		public RectTransform template { get; set; }

		public TMP_Text captionText
		{
			get { return m_CaptionText; }
			set
			{
				m_CaptionText = value;
				RefreshShownValue();
			}
		}

		public Image captionImage
		{
			get { return m_CaptionImage; }
			set
			{
				m_CaptionImage = value;
				RefreshShownValue();
			}
		}

		public TMP_Text itemText { get; set; }

		public Image itemImage { get; set; }

		public List<OptionData> options
		{
			get { return m_Options; }
			set
			{
				m_Options = value ?? new List<OptionData>();
				RefreshShownValue();
			}
		}

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		public int value
		{
			get { return m_Value; }
			set { Set(value, true); }
		}

		public bool IsExpanded
		{
			get { return expanded; }
		}

		public void SetValueWithoutNotify(int input)
		{
			Set(input, false);
		}

		private void Set(int input, bool sendCallback)
		{
			int newValue = Mathf.Clamp(input, 0, Mathf.Max(0, m_Options.Count - 1));
			if (m_Value == newValue)
			{
				return;
			}
			m_Value = newValue;
			RefreshShownValue();
			if (sendCallback)
			{
				onValueChanged.Invoke(m_Value);
			}
		}

		public void RefreshShownValue()
		{
			OptionData data = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value] : new OptionData();
			if (m_CaptionText != null)
			{
				m_CaptionText.text = data.text ?? string.Empty;
			}
			if (m_CaptionImage != null)
			{
				m_CaptionImage.sprite = data.image;
				m_CaptionImage.enabled = data.image != null;
			}
		}

		public void AddOptions(List<OptionData> options)
		{
			m_Options.AddRange(options);
			RefreshShownValue();
		}

		public void AddOptions(List<string> options)
		{
			foreach (string option in options)
			{
				m_Options.Add(new OptionData(option));
			}
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		/// <summary>Opens the list; there is nothing to draw, so it only records that it is open.</summary>
		public void Show()
		{
			if (IsActive() && IsInteractable())
			{
				expanded = true;
			}
		}

		public void Hide()
		{
			expanded = false;
		}

		protected override void Start()
		{
			base.Start();
			RefreshShownValue();
		}

		protected override void OnDisable()
		{
			Hide();
			base.OnDisable();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			Show();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			Show();
		}

		public virtual void OnCancel(BaseEventData eventData)
		{
			Hide();
		}
	}
}
