/*
 * Wraps the filter toggle on the same object and republishes its value changes as OnValueChanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ChristmasDinnerOrderToggleEventHandler : MonoBehaviour
{
    public event Action<bool> OnValueChanged;

    public Toggle FilterToogle { get; set; }

    private void Awake()
    {
        FilterToogle = GetComponent<Toggle>();
        // Reset to off before the listener is attached, so this initial reset never raises
        // OnValueChanged.
        FilterToogle.isOn = false;
        InitializeEventHandlers();
    } 

    private void InitializeEventHandlers()
    {
        FilterToogle?.onValueChanged.AddListener(ToggleOnValueChanged);
    }

    private void ToggleOnValueChanged(bool value) => OnValueChanged?.Invoke(value);
}
