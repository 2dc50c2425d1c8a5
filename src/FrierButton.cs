/*
 * Clickable that, when left-clicked, either starts filling the linked frier with oil or starts
 * draining it depending on Fill, then raises LeftClicked; the frier ignores the request while a
 * fill or drain is running.
 */
using System;
using UnityEngine;

public class FrierButton : Clickable
{
    [SerializeField]
    private FrierHeater thisFrier;

    [Header("FrierButton")] [SerializeField] public bool Fill = true;

    public event Action LeftClicked;

    public override void OnLeftClick()
    {
        base.OnLeftClick();
        if (Fill)
        {
            thisFrier.StartFillingByOil();
        }
        else
        {
            thisFrier.StartDumping();
        }

        LeftClicked?.Invoke();
    }

    private void Update()
    {
        if (IsHovered)
        {
            Game.Input.LeftClick.GetButtonDown(true, Fill ? "tut_fryer_fill_on" : "tut_fryer_fill_off");
        }
    }
}
