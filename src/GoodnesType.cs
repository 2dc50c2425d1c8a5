/// <summary>
/// Six thermal kinds: boiling, frying, baking, microwave, deep frying and grilling.
/// </summary>
public enum GoodnesType
{
	ThermalBoiling,
	ThermalFrying,
	ThermalBaking,
	ThermalMicrowave,
	ThermalDeepFrying,
	ThermalGrilled
}
