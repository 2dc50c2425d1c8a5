using System.Collections.Generic;

/// <summary> Save pack to serialize </summary>
public interface ISavePack
{
	/// <summary> Returns data in binary format, best return MemoryStream </summary>
	bool BinaryData(out int id, out byte[] data);

	/// <summary>
	/// Receives every saved blob keyed by id, so each pack picks out the entries it wrote.
	/// </summary>
	void DeserializeBinary(Dictionary<int, byte[]> data);

	/// <summary> Pre-serialization call </summary>
	void BeforeSave();

	/// <summary> Called after binary data was loaded </summary>
	void AfterLoad();
}
