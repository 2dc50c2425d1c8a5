/// <summary> Container for save pack. It allow to collect save packs in one place and further it possible to be serialize as one. </summary>
public interface ISaveInterface
{
	/// <summary>
	/// Collects packs so they can be written together as one save.
	/// </summary>
	void AddSaveable(ISavePack saveable);
}
