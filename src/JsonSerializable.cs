/// <summary>
/// JSON save contract: an ID and prefix, plus hooks before serializing and after deserializing.
/// </summary>
public interface JsonSerializable
{
	int JsonID { get; }

	string JsonPrefix { get; }

	void BeforeSerialize();

	void AfterDeserialize();
}
