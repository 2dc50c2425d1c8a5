/*
 * A clickable board button that plays a click sound and then either starts a game or switches the
 * game mode on DartsShield.Me, depending on its configured type.
 */
using DarkTonic.MasterAudio;

using UnityEngine;

public class DartsShieldButton : Clickable
{
	public enum ButtonTypes
    {
        Start_Game,
        Change_Game
    }

    [Header("Darts Shield Button")]
    public ButtonTypes ActualButtonType;

	public override void OnLeftClick()
	{
		base.OnLeftClick();
        MasterAudio.PlaySound3DAtTransformAndForget("DartsButtonClick", transform);
        switch (ActualButtonType)
        {
            case ButtonTypes.Start_Game:
                DartsShield.Me.StartGame();
                break;
            case ButtonTypes.Change_Game:
                DartsShield.Me.ChangeGame();
                break;
            default:
                break;
        }
	}
}
