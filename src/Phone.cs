using CS.GUI;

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
		SetRepairMode(spawnPoint.InHand);
	}

	public override void OnThrow()
	{
		base.OnThrow();
		SetRepairMode(false);
	}

	/// <summary>
	/// The phone stays in the scene, so its save holds only its pose and id, as the TV's does.
	/// </summary>
	public override MovableSave SaveMovable()
	{
		return InSceneDummyMovableSave.Set(this);
	}

	/// <summary>
	/// Repair mode is switched only when it changes, so a phone put on its base while repair mode
	/// is off leaves the kitchen's clicks as they are.
	/// </summary>
	private void SetRepairMode(bool inHand)
	{
		if (inHand != RepairMode.Me.IsActive)
		{
			if (inHand)
			{
				RepairMode.Me.TurnOn();
			}
			else
			{
				RepairMode.Me.TurnOff();
			}
		}
	}

	public void Pick(PhonebookEntry entry)
	{
		CurrentEntry = entry;
	}
}
