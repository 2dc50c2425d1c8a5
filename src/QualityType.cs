/// <summary>
/// Individual graphics settings, such as antialiasing, shadows, resolution and glass quality.
/// </summary>
public enum QualityType
{
	Antialiasing,
	AmbientOcclusion,
	ScreenSpaceReflection,
	Bloom,
	AnisotropicFiltering,
	Shadows,
	VerticalSynchronization,
	Effects,
	Resolution,
	Fullscreen,
	GlassQuality
}
