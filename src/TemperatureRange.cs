/// <summary>
/// Byte-sized temperature bands from Cold through Cool and Warm to Hot.
/// </summary>
public enum TemperatureRange : byte
{
	Cold,
	Cool,
	Warm,
	Hot
}
