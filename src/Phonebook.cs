using System;
using System.Collections.Generic;

/// <summary>
/// The contacts a phone can call.
/// </summary>
[Serializable]
public class Phonebook
{
	public List<PhonebookEntry> entries = new List<PhonebookEntry>();

	public IEnumerable<PhonebookEntry> GetPossibleEntries()
	{
		return entries;
	}
}
