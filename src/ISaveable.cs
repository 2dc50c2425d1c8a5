/// <summary>
/// This is interface for every thing what needs to be saved.
/// </summary>
public interface ISaveable
{
	/// <summary>
	/// Decides whether this object goes into the default save.
	/// </summary>
	bool SaveInDefaultSave { get; }

	/// <summary>
	/// Ordering key among saveables; the direction of the order is set by the saver.
	/// </summary>
	int SavePriority { get; }

	ISavePack SaveYourself();
}
