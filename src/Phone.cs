using CS.GUI;
using UnityEngine;

/// <summary>
/// The kitchen phone, taken from its PhoneBase and put back on it. Repair mode is on while it is in
/// the player's hand; the special action opens the call window with its phonebook.
/// </summary>
public class Phone : DummyMovable
{
	public Phonebook phonebook = new Phonebook();

	public PhonebookEntry CurrentEntry { get; private set; }

	public override void Update()
	{
		base.Update();
		if (!GameManager.Paused && Game.KitchenServices.KitchenInput.IsInPlayerHand(this) && Game.Input.SpecialAction.GetButtonDown(true, "tut_phoneCall"))
		{
			GUIKitchen.Me.phoneCall.Show(phonebook, Pick, this);
		}
	}

	public override void RegisterToSpawnPoint(SpawnPoint spawnPoint)
	{
		base.RegisterToSpawnPoint(spawnPoint);
		if (spawnPoint.InHand)
		{
			RepairMode.Me.TurnOn();
		}
		else
		{
			RepairMode.Me.TurnOff();
		}
	}

	public override void OnThrow()
	{
		base.OnThrow();
		RepairMode.Me.TurnOff();
	}

	public void Pick(PhonebookEntry entry)
	{
		CurrentEntry = entry;
	}
}
