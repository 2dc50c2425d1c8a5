using UnityEngine;

/// <summary>
/// A kitchen phone: holds its phonebook and the contact last picked in the call window.
/// </summary>
public class Phone : MonoBehaviour
{
	public Phonebook phonebook = new Phonebook();

	public PhonebookEntry CurrentEntry { get; private set; }

	public void Pick(PhonebookEntry entry)
	{
		CurrentEntry = entry;
	}
}
