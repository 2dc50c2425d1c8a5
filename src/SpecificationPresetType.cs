/// <summary>
/// Specification kind for presets: GPU or CPU.
/// </summary>
public enum SpecificationPresetType
{
	GPU,
	CPU
}
