using System;

/// <summary>
/// One contact of a phonebook; Label is its localization key.
/// </summary>
[Serializable]
public class PhonebookEntry
{
	public string Label;

	public PhonebookEntry Clone()
	{
		return (PhonebookEntry)MemberwiseClone();
	}
}
