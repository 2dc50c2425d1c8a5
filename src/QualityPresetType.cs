/// <summary>
/// Graphics quality presets from Low to Ultra, with Custom last.
/// </summary>
public enum QualityPresetType
{
	Low,
	Medium,
	High,
	Ultra,
	Custom
}
