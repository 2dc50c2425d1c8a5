/*
 * Shows a clear button only while its TMP input field holds text, and clears the field when
 * clicked. Start sets the initial visibility and then follows the field's value changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Shelter.GUI
{
public class InputFieldClearButton : MonoBehaviour
{
    [SerializeField]
    private Button button;

    [SerializeField]
    private TMP_InputField inputField;

    private void Reset()
    {
        // Editor reset fills the field from a parent and the button from the same object.
        inputField = GetComponentInParent<TMP_InputField>();
        button = GetComponent<Button>();
    }

    private void Start()
    {
        // Sets visibility for any text already present before listening for changes.
        UpdateVisibility();
        inputField.onValueChanged.AddListener(OnTextChanged);
        button.onClick.AddListener(ClearInput);
    }

    private void OnTextChanged(string text)
    {
        UpdateVisibility();
    }

    private void ClearInput()
    {
        // Setting the text raises onValueChanged, which hides the button through UpdateVisibility.
        inputField.text = string.Empty;
    }

    private void UpdateVisibility()
    {
        if (inputField.text.Length == 0)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    private void Show()
    {
        button.gameObject.SetActive(true);
    }

    private void Hide()
    {
        button.gameObject.SetActive(false);
    }
}
}
