using Shelter.Farm;
using UnityEngine;
using UnityEngine.UI;
using CS.GUI;
using TMPro;

namespace Shelter.GUI.Hovers
{
public class GUIHoverMonster : GUIObjectHover
{
    SeedlingMonster displayed;
	
	public void Show(SeedlingMonster monster)
	{
	    if (GameManager.Me.GameState.HasFlag(GameState.Shelter) && Game.CurrentShelterGameService?.WeaponManager?.CurrentWeapon != null)
	    {
	        return;
	    }

        // A dead monster is never shown; Update hides the panel if it dies or is destroyed later.
        if (monster.IsDead)
        {
            return;
        }
        displayed = monster;
        gameObject.SetActive(true);
    }
    
    protected override void Update()
	{
		if (GameManager.Paused)
		{
			return;
		}

        base.Update();

        if (displayed == null || displayed.IsDead)
        {
		    Hide();
        }
    }
    public override void Hide()
    {
		if (IsShown)
		{
		    base.Hide();
		}
    }
}

}
