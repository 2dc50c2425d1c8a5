/*
 * Forwards pointer enter, exit and click on an order button as plain events, and maps gamepad or
 * keyboard selection onto the same enter and exit events so a selected button behaves like a
 * hovered one.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ChristmasDinnerOrderButtonEventHandler : MonoBehaviour, 
    IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, ISelectHandler, IDeselectHandler
{
    public event Action OnPointerEnterHandler;
    public event Action OnPointerExitHandler;
    public event Action OnPointerClickHandler;

    public Button Button { get; private set; }

    public bool IsSelected { get; private set; }

    private void Awake()
    {
        Button = GetComponent<Button>();
    }
    public void OnPointerClick(PointerEventData eventData) => OnPointerClickHandler?.Invoke();
    public void OnPointerEnter(PointerEventData eventData) => OnPointerEnterHandler?.Invoke();
    public void OnPointerExit(PointerEventData eventData) => OnPointerExitHandler?.Invoke();
    public void OnSelect(BaseEventData eventData)
    {
        // IsSelected is set before the enter event and cleared only after the exit event, so
        // listeners see the button as selected during both callbacks.
        IsSelected = true;
        OnPointerEnterHandler?.Invoke();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        OnPointerExitHandler?.Invoke();
        IsSelected = false;
    }
}
