/*
 * Pairs an input field with a clear button. The button appears after an edit ends with non-empty
 * text, and clicking it empties the field, hides itself and raises OnClearInput.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
	public class GUICleanableInputField : MonoBehaviour
	{
		[SerializeField] private InputField inputField;
		[SerializeField] private Button clearButton;

		public Action OnClearInput;

		public InputField InputField
		{
			get
			{
				// Falls back to an InputField on the same object when none was assigned.
				if (inputField == null)
				{
					inputField = GetComponent<InputField>();
				}

				return inputField;
			}
		}

		void Awake()
		{
			clearButton.onClick.RemoveAllListeners();
			clearButton.onClick.AddListener(ClearInputField);
			InputField.onEndEdit.AddListener(value =>
			{
				clearButton.gameObject.SetActive(value.Length > 0);
			});
		}

		public void ClearInputField()
		{
			InputField.text = string.Empty;
			clearButton.gameObject.SetActive(false);
			
			OnClearInput?.Invoke();
		}

		public void SetText(string desiredText)
		{
			// Only the text changes here; the clear button's visibility is left as it was.
			InputField.text = desiredText;
		}
	}
}
