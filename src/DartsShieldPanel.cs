/*
 * A board panel where a left click changes the game mode and a right click starts a game.
 */
using DarkTonic.MasterAudio;

using UnityEngine;

public class DartsShieldPanel : Clickable
{
    public override void OnLeftClick()
    {
        base.OnLeftClick();
        DartsShield.Me.ChangeGame();
    }

    public override void OnRightClick()
    {
        base.OnRightClick();
        DartsShield.Me.StartGame();
    }
}
