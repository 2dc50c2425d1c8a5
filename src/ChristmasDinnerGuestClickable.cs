/*
 * Raises OnLeftClickAtGuest whenever the guest is left-clicked.
 */
using System;
using UnityEngine;

public class ChristmasDinnerGuestClickable : Clickable
{
    public event Action OnLeftClickAtGuest;

    public override void OnLeftClick()
    {
        OnLeftClickAtGuest?.Invoke();
    }
}
