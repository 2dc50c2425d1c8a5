/*
 * Outside sandbox mode, hovering sets shouldDisplayOnHover and starts DisplayOnHover, and leaving
 * clears the flag. Sending hover info also shows this object in the GUI hover window.
 */
using UnityEngine;

public class PopulationInfoHoverable : Clickable
{
	public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
	{
		if (!LanleTix.Singleton<GameManager>.Me.IsSandboxMode)
		{
			base.OnHover(over, beforeClick);
			if (over)
			{
				shouldDisplayOnHover = true;
				StartCoroutine(DisplayOnHover());
			}
			else
			{
				shouldDisplayOnHover = false;
			}
		}
	}

	protected override void sendInfoToHoverWindow()
	{
		base.sendInfoToHoverWindow();
		CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
	}
}
