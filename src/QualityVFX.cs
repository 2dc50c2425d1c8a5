/// <summary>
/// Effects quality levels: Low, Medium, High, Universal and Custom.
/// </summary>
public enum QualityVFX
{
	Low,
	Medium,
	High,
	Universal,
	Custom
}
